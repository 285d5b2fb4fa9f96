/*
 * Builds one round BoxView per item whenever ItemsSource is set, and resets the opacities whenever
 * SelectedItem changes: 1.0 for the selected item's dot and 0.5 for the rest. DotSize and DotColor
 * are plain properties read only while the dots are built, so changing them has no effect until
 * ItemsSource is set again.
 */
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CustomLayouts.Controls
{
	/// <summary>
	/// A row of dots, one per item of ItemsSource; the dot of SelectedItem is shown full, the
	/// others faded.
	/// </summary>
	public class PagerIndicatorDots : StackLayout
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(PagerIndicatorDots),
			propertyChanged: (b, o, n) => ((PagerIndicatorDots)b).CreateDots());

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PagerIndicatorDots),
			propertyChanged: (b, o, n) => ((PagerIndicatorDots)b).ShowSelected());

		public PagerIndicatorDots()
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.CenterAndExpand;
			VerticalOptions = LayoutOptions.Center;
		}

		public double DotSize { get; set; }

		public Color DotColor { get; set; }

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		void CreateDots()
		{
			Children.Clear();
			if (ItemsSource == null)
				return;
			foreach (var item in ItemsSource)
			{
				// A CornerRadius of half the size makes the square a circle: DotSize 10 gives a
				// radius of 5.
				Children.Add(new BoxView
				{
					Color = DotColor,
					HeightRequest = DotSize,
					WidthRequest = DotSize,
					CornerRadius = DotSize / 2,
					VerticalOptions = LayoutOptions.Center
				});
			}
			// Called after building because SelectedItem may have been set before the dots
			// existed.
			ShowSelected();
		}

		void ShowSelected()
		{
			// Finds the item by equality. When it is not found the index is -1, so every dot stays
			// faded.
			var index = ItemsSource?.Cast<object>().ToList().IndexOf(SelectedItem) ?? -1;
			for (var i = 0; i < Children.Count; i++)
				Children[i].Opacity = i == index ? 1.0 : 0.5;
		}
	}
}
