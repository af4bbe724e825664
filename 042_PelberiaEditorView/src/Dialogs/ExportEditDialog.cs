/*
 * Defines a DialogBase dialog whose two constructors both load its XAML layout, one first passing
 * an ExportEditDialogViewModel to the base class.
 */
using Avalonia.Data;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.Info;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Themes.Avalonia.Controls;
using static Pelberia.Editor.View.ValueConverters.BoolToStringConverter;

namespace Pelberia.Editor.View.Dialogs
{
    public class ExportEditDialog : DialogBase
    {
        public ExportEditDialog()
        {
            InitializeComponent(true);
        }

        /// <summary>
        /// The base constructor receives the view model before the markup loads.
        /// </summary>
        public ExportEditDialog(ExportEditDialogViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent(true);
        }

        /// <summary>
        /// Passing false skips the XAML load, so no markup-declared controls exist.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
