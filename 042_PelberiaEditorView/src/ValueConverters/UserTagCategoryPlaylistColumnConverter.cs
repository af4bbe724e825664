/*
 * Shows, in a playlist column for one user tag category, the tags of an event that belong to that
 * category, formatted for display with help from the injected tag info provider.
 */
using Avalonia.Data.Converters;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.View.ValueConverters
{
    public sealed class UserTagCategoryPlaylistColumnConverter(ITagsInfoProvider tagsInfoProvider) : IValueConverter
    {
        private readonly ITagsInfoProvider _tagsInfoProvider = tagsInfoProvider;

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // The category name comes from the converter parameter; a missing parameter or a value
            // that is not an EventTag sequence gives an empty string.
            if (value is not IEnumerable<EventTag> eventTags || parameter is not string categoryString)
            {
                return string.Empty;
            }

            var tags = eventTags.GetTagsForCategoryColumn( categoryString, _tagsInfoProvider );

            return tags.FormatCategoryColumnDisplay( _tagsInfoProvider );
        }

        public object ConvertBack( object value, Type targetType, object parameter,

            System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
