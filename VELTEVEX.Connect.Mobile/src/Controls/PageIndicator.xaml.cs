/*
 * Row of dot images showing which page is current. Each position holds a filled dot and an
 * outlined dot in the same grid cell, and only one of the two is visible. The constructor builds
 * the row with the first dot filled. OnPageChange then swaps the pair for the old page and the
 * pair for the new page.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace VELTEVEX.Connect.Mobile.Controls {
	public class CircleImagePair {
		public Image Circle { get; set; }

		public Image CircleOutline { get; set; } 
	}

	public partial class PageIndicator : ContentView {
		
		public int ContainerSize { get; set; }
	
		public int CurrentPosition { get; set; }

		/// <summary>
		/// List index equals grid column, and OnPageChange looks pairs up by page number.
		/// </summary>
		public IList<CircleImagePair> Circles { get; } = new List<CircleImagePair>(); // so we can flip flop the circles

		public PageIndicator(int containerSize, int startingPosition) {
			InitializeComponent();

			CurrentPosition = startingPosition;
			ContainerSize = containerSize;

			var containingGrid = new Grid
			{
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			var containingColumnDefinitions = new ColumnDefinitionCollection();
			// The inclusive bound builds ContainerSize + 1 positions; for example, containerSize 3
			// gives columns 0 to 3 and four pairs.
			for (var i = 0; i <= ContainerSize; i++) {

				containingColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

				var circle = GenerateCircles(i, false);
				var circleOutline = GenerateCircles(i, true);

				// Set defaults - based off 0
				if (i == 0) {
					// Only position 0 starts filled, whatever startingPosition is; every other
					// position keeps GenerateCircles' default of outline shown.
					circleOutline.IsVisible = false;
					circle.IsVisible = true;
				}

				Circles.Add(new CircleImagePair { Circle = circle, CircleOutline = circleOutline });

				containingGrid.Children.Add(circle, i, 0);
				containingGrid.Children.Add(circleOutline, i, 0);
			}

			containingGrid.ColumnDefinitions = containingColumnDefinitions;

			Content = containingGrid;
		}

		/// <summary>
		/// A page outside 0 to ContainerSize makes ElementAt throw. If currentPage equals newPage,
		/// the fill step runs last, so that dot stays filled.
		/// </summary>
		public void OnPageChange(int currentPage, int newPage) {
			// previous
			var previousPage = Circles.ElementAt(currentPage);
			previousPage.Circle.IsVisible = false;
			previousPage.CircleOutline.IsVisible = true;

			// current
			var currentPageCircle = Circles.ElementAt(newPage);
			currentPageCircle.Circle.IsVisible = true;
			currentPageCircle.CircleOutline.IsVisible = false;

			CurrentPosition = newPage;
		}

	    /// <summary>
	    /// Both images are 10 by 10, and column plays no part; the outline starts visible and the
	    /// filled dot starts hidden.
	    /// </summary>
	    Image GenerateCircles(int column, bool isOutline) {
		    Image image;

		    if (isOutline) {
				image = new Image {
					Source = ImageSource.FromFile("circle_outline.png"),
					HeightRequest = 10,
					WidthRequest = 10,
					IsVisible = true,
				};
			} else {
			    image = new Image {
					Source = ImageSource.FromFile("circle.png"),
					HeightRequest = 10,
					WidthRequest = 10,
					IsVisible = false,
				};
			}
		    
		    return image;
	    }
	}
}
