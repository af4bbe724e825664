/*
 * Selects a data template for a tag view type. Three types have their own templates, and every
 * other TagViewType value shares DefaultTemplate.
 */
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.Templates;
using TelvaRia.Core.ViewModels.Tags;
using System;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class PlayTypeTemplateConverter : IValueConverter
    {
        /// <summary>
        /// The null! initializers leave these unassigned, so a template that is never set makes
        /// Convert return null for its type.
        /// </summary>
        public DataTemplate DefaultTemplate { get; set; } = null!;

        public DataTemplate IsoTemplate { get; set; } = null!;

        public DataTemplate PAndRBallHandlerTemplate { get; set; } = null!;

        public DataTemplate PostUpTemplate { get; set; } = null!;

        public object? Convert(object? value, System.Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is TagViewType type)
            {
                return type switch
                {
                    TagViewType.Iso => IsoTemplate,
                    TagViewType.PandRBallHandler => PAndRBallHandlerTemplate,
                    TagViewType.PostUp => PostUpTemplate,
                    _ => DefaultTemplate,
                };
            }
            // Values that are not a TagViewType get no template.
            return null;
        }

        public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}
