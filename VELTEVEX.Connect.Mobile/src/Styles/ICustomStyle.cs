using System.Collections.Generic;

namespace VELTEVEX.Connect.Mobile.Styles
{
    /// <summary>
    /// This will be the base interface that will be use to present
    /// the styling for the application.
    /// </summary>
    public interface ICustomStyle
    {
        /// <summary>
        /// This method will get all of the defined styles for the particular
        /// theme that we would want to use throughout the application.
        /// </summary>
        IDictionary<string, object> GetCustomStyles();
    }
}
