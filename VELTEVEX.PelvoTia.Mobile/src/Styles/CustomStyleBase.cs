/*
 * Builds two Xamarin.Forms styles that target VisualElement and set only the background color, and
 * stores them in a dictionary keyed by the name of the local variable holding each style. The
 * constructor fills the dictionary once, and GetCustomStyles hands out that same instance, so a
 * caller's changes to it persist.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VELTEVEX.Connect.Mobile.Styles;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Styles
{
    public class CustomStyleBase : ICustomStyle
    {
        private readonly Type _type = typeof(VisualElement);
        private IDictionary<string, object> _styleDictionary = new Dictionary<string, object>();

        public CustomStyleBase()
        {
            GenerateStyles();
        }

        public IDictionary<string, object> GetCustomStyles()
        {
            return _styleDictionary;
        }

        private void GenerateStyles()
        {

            var mainStyle = new Style(_type)
            {
                Setters =
                {
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = Color.FromHex("#FFCC00")
                    }
                }
            };
            // The lambda captures the local, so its body is a member access on the closure, and
            // GetVariableName returns "mainStyle" as the key.
            _styleDictionary.Add(GetVariableName(() => mainStyle), mainStyle);
            
            var secondaryStyle = new Style(_type)
            {
                Setters =
                {
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = Color.FromHex("#EFEFEF")
                    }
                }
            };
            _styleDictionary.Add(GetVariableName(() => secondaryStyle), secondaryStyle);
        }

        private static string GetVariableName(Expression<Func<Style>> expression)
        {
            return (expression.Body as MemberExpression).Member.Name;
        }
    }
}
