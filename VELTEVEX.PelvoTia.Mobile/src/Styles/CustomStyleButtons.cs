/*
 * Builds one Button style with teal text while the object is constructed, then hands it out
 * through GetCustomStyles, keyed by a name read from a lambda expression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VELTEVEX.Connect.Mobile.Styles;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Styles
{
    /// <summary>
    /// Button styles keyed by local variable name, as in CustomStyleBase.
    /// </summary>
    public class CustomStyleButtons : ICustomStyle
    {
        private readonly Type _type = typeof(Button);
        private IDictionary<string, object> _styleDictionary = new Dictionary<string, object>();

        public CustomStyleButtons()
        {
            GenerateStyles();
        }

        /// <summary>
        /// Returns the field itself, not a copy, so a caller's changes show in later calls.
        /// </summary>
        public IDictionary<string, object> GetCustomStyles()
        {
            return _styleDictionary;
        }

        private void GenerateStyles()
        {
            var buttonStyleTeal = new Style(_type)
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = Color.Teal
                    }
                }
            };
            // The key is the variable name, so renaming the variable renames the resource.
            _styleDictionary.Add(GetVariableName(() => buttonStyleTeal), buttonStyleTeal);
        }
        /// <summary>
        /// Only a lambda whose body is a captured variable or member gives a name; any other body
        /// makes the cast null and throws.
        /// </summary>
        private static string GetVariableName(Expression<Func<Style>> expression)
        {
            return (expression.Body as MemberExpression).Member.Name;
        }
    }
}
