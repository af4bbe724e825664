/*
 * A binding whose source is a resource looked up by key at the moment the binding is initiated.
 * After that it binds its path on that resource like an ordinary binding.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Logging;
using Avalonia.Data.Converters;
using Avalonia.Markup.Data;
using Avalonia.Styling;

namespace Avalonia.Markup.Xaml.Data
{
    /// <summary>
    /// use It in styles
    /// </summary>
    [Obsolete("use regular binding or DynamicResource")]
    public class StyleResourceSourceBinding : Binding, IBinding
    {
        public StyleResourceSourceBinding()
        {
        }


        public StyleResourceSourceBinding(string path) : base(path)
        {
        }


        public string StyleResourceKey { get; set; }

        InstancedBinding IBinding.Initiate(AvaloniaObject target, AvaloniaProperty targetProperty,
            object anchor, bool enableDataValidation)
        {
            // The source is resolved on every Initiate, so each target gets the resource visible
            // from itself; the base Initiate then runs with data validation off.
            Source = FindStyleResource(target, anchor);
            return base.Initiate(target, targetProperty, anchor, false);
        }

        private object FindStyleResource(AvaloniaObject target, object anchor)
        {
            // The target is preferred over the anchor; when neither is a Control but the anchor is
            // a style, lookup throws NotSupportedException.
            var control = target as Control ?? anchor as Control;
            var style = anchor as IStyle;

            object value = AvaloniaProperty.UnsetValue;

            if (control != null)
            {
                value = control.FindResource(StyleResourceKey);
            }
            else if (style != null)
            {
                throw new NotSupportedException();
            }

            if (value != AvaloniaProperty.UnsetValue)
            {
                return value;
            }

            // An unset lookup result becomes null.
            return null;
        }
    }
}
