namespace CustomLayouts
{
	/// <summary>
	/// Interface to provide an image for a tab. Represented by the 'Tab Image' in
	/// the ContentPage attached properties.
	/// </summary>
	public interface ITabProvider
	{
		/// <summary>
		/// A string representing the image for the tab.
		/// </summary>
		string ImageSource {get;set;}
	}
}
