/*
 * Sorts by FunctionKeyString with its direction forced ascending, then by Title.
 */
using Pelberia.Themes.Avalonia.Controls;
using System.ComponentModel;

namespace Pelberia.Editor.View.Panels
{
    public class FnTitleSortDescriptor : CustomSortDescriptor
    {
        public FnTitleSortDescriptor()
        {
            // The order of the Items sets priority, so Title only breaks ties between equal
            // FunctionKeyString values.
            Items.Add(new CustomSortDescription
            {
                PropertyName = "FunctionKeyString",
                ForcedSortDirection = ListSortDirection.Ascending
            });

            Items.Add(new CustomSortDescription
            {
                PropertyName = "Title"
            });
        }
    }
}
