/*
 * Turns a PresentationViewType into its title text for display, one way only.
 */
using Avalonia.Data.Converters;
using Pelberia.Editor.Model.Events;
using System;
using System.Globalization;

namespace Pelberia.Editor.View.Infrastructure.ValueConverters
{
    public class PresentationViewTypeToStringConverter : IValueConverter
    {
        #region IValueConverter implementation

        ///<inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // ToTitleString supplies the text; null or any other type yields an empty string
            // rather than an error, so the bound text simply goes blank.
            if (value is PresentationViewType presentationViewType)
            {
                return presentationViewType.ToTitleString();
            }

            return string.Empty;
        }

        ///<inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
