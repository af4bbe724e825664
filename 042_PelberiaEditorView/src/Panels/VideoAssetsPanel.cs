/*
 * Builds the two pieces of a date column in the video assets grid. One is a read-only TextBlock
 * that shows the date through a converter. The other is a compact CalendarDatePicker for editing.
 * Each binds to the same property path on the row's data context.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia.Converters;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.ValueConverters;
using Avalonia.Threading;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactions.Custom;
using Pelberia.Editor.ViewModel.Media;

namespace Pelberia.Editor.View.Panels
{
    public partial class VideoAssetsPanel : PanelBase<VideoAssetsPanelViewModel, AssetViewModel>
    {
        private TextBlock CreateDateCell(string datePropertyPath)
        {
            var textBlock = new TextBlock();

            // The margin is applied only when the resource resolves to a Thickness; otherwise the
            // default margin stays.
            if (this.FindResource("DataGridTextColumnCellTextBlockMargin") is Thickness margin)
            {
                textBlock.Margin = margin;
            }

            textBlock.Bind(TextBlock.TextProperty, new Binding(datePropertyPath)
            {
                Converter = this.FindResource("DateToLocalStringConverter") as IValueConverter
            });

            return textBlock;
        }

        private CalendarDatePicker CreateDateEditor(string datePropertyPath)
        {
            // The negative left and right margins let the picker extend 6 units past each side of
            // its slot.
            var datePicker = new CalendarDatePicker
            {
                Margin = new Thickness(-6d, 0d, -6d, 0d)
            };

            // These style classes let themes select the picker's compact, in-cell appearance.
            datePicker.Classes.Add("Compact");
            datePicker.Classes.Add("DataGridCell");

            datePicker.Bind(CalendarDatePicker.SelectedDateProperty, new Binding(datePropertyPath));

            return datePicker;
        }
    }
}
