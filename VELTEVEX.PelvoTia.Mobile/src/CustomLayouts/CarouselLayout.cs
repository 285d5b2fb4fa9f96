/*
 * Keeps a horizontal StackLayout of page views inside the scroll view and ties the scroll position
 * to SelectedItem in both directions. Setting ItemsSource rebuilds the pages from ItemTemplate. A
 * scroll picks the page nearest ScrollX / Width and writes it to SelectedItem. A change of
 * SelectedItem, or a new size, scrolls to that page. ItemTemplate is a plain property, so it must
 * be set before ItemsSource, or no pages are built.
 */
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CustomLayouts
{
	/// <summary>
	/// A horizontal pager: one view per item of ItemsSource, built from ItemTemplate, each as wide
	/// as the carousel. Scrolling selects the page most in view; selecting an item scrolls to it.
	/// </summary>
	public class CarouselLayout : ScrollView
	{
		public enum IndicatorStyleEnum
		{
			None,
			Dots,
			Tabs
		}

		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselLayout),
			propertyChanged: (b, o, n) => ((CarouselLayout)b).CreatePages());

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CarouselLayout),
			defaultBindingMode: BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CarouselLayout)b).ScrollToSelected());

		readonly StackLayout _pages;

		public CarouselLayout()
		{
			Orientation = ScrollOrientation.Horizontal;
			_pages = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
			Content = _pages;
			Scrolled += (s, e) => SelectPageInView(e.ScrollX);
		}

		public IndicatorStyleEnum IndicatorStyle { get; set; }

		public DataTemplate ItemTemplate { get; set; }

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

		/// <summary>
		/// Copies the whole source into a list on each read and finds SelectedItem by equality; it
		/// is -1 when there is no source or the item is not in it.
		/// </summary>
		int SelectedIndex => ItemsSource?.Cast<object>().ToList().IndexOf(SelectedItem) ?? -1;

		void CreatePages()
		{
			_pages.Children.Clear();
			if (ItemsSource == null || ItemTemplate == null)
				return;

			foreach (var item in ItemsSource)
			{
				var page = (View)ItemTemplate.CreateContent();
				page.BindingContext = item;
				// Width is not positive before the first layout; OnSizeAllocated sets the width of
				// every page later.
				if (Width > 0)
					page.WidthRequest = Width;
				_pages.Children.Add(page);
			}
		}

		void SelectPageInView(double scrollX)
		{
			if (Width <= 0 || ItemsSource == null)
				return;
			// Rounds to the nearest page. With Width 400, ScrollX 590 gives 1.475, which selects
			// page 1, while ScrollX 610 gives 1.525, which selects page 2.
			var index = (int)Math.Round(scrollX / Width);
			var item = ItemsSource.Cast<object>().ElementAtOrDefault(index);
			// ElementAtOrDefault gives null past the end. The equality check stops a scroll from
			// writing back the item already selected.
			if (item != null && !Equals(item, SelectedItem))
				SelectedItem = item;
		}

		void ScrollToSelected()
		{
			var index = SelectedIndex;
			// Skips the scroll when the view is already within half a unit of the page's offset,
			// and when the item is not found.
			if (Width > 0 && index >= 0 && Math.Abs(ScrollX - index * Width) > 0.5)
				ScrollToAsync(index * Width, 0, true);
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Each page takes the new width so one page fills the view, then the position is
			// snapped again because the page offsets have changed.
			foreach (var page in _pages.Children)
				page.WidthRequest = width;
			ScrollToSelected();
		}
	}
}
