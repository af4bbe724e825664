using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Client.Controls.Avalonia.Converters;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.Infrastructure.ValueConverters;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.ValueConverters;
using System.Collections.Generic;
using System.Reactive.Disposables;
using MatchingEnumToBoolConverter = Pelberia.Editor.View.ValueConverters.MatchingEnumToBoolConverter;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectionDialog : DialogBase
    {
        /// <summary>
        /// Resources must be registered before the XAML loads, because static resource lookups in
        /// the markup resolve against these keys at load time.
        /// </summary>
        private void InitializeComponent()
        {
            InitializeResources();
            AvaloniaXamlLoader.Load(this);
        }

        private void InitializeResources()
        {
            // Resources.Add throws on a duplicate key, so each key may be registered only once per
            // dialog instance.
            Resources.Add("StringToBrushConverter", new StringToBrushConverter());
            Resources.Add("StringToSKColorConverter", new StringToSKColorConverter());
            Resources.Add("StringToDynamicResourceConverter", new StringToDynamicResourceConverter());
            Resources.Add("TextColors", new List<string> { "White", "Black" });
            Resources.Add("SelectionDialogTagDefinitionMarginByLevelConverter", new SelectionDialogTagDefinitionMarginByLevelConverter());
            Resources.Add("SelectionDialogItemDisplayNameConverter", new SelectionDialogItemDisplayNameConverter());
            Resources.Add("SelectionDialogItemFontStyleConverter", new SelectionDialogItemFontStyleConverter());
            Resources.Add("SelectionDialogItemIsSelectedConverter", new SelectionDialogItemIsSelectedConverter());
            Resources.Add("LastItemToFalseConverter", new LastItemToFalseConverter());
            Resources.Add("NotMatchingObjectToBoolConverter", new NotMatchingObjectToBoolConverter());
            Resources.Add("MatchingEnumToBoolConverter", new MatchingEnumToBoolConverter());
            Resources.Add("CommonToAvaloniaSelectionModeConverter", new CommonToAvaloniaSelectionModeConverter());
            Resources.Add("ValueGreaterThanParameterToBoolConverter", new ValueGreaterThanParameterToBoolConverter());
            Resources.Add("RoutedEventArgsToSourceDataContextConverter", new RoutedEventArgsToSourceDataContextConverter());
            // Both brushes are looked up once, here, so the converter keeps whichever brushes
            // resolve at construction. Either value is null if its key is not found.
            Resources.Add("BoolToBrushConverter", new BoolToValueConverter<IBrush>
            {
                FalseValue = FindBrush("P9T2"),
                TrueValue = FindBrush("P9T1")
            });
            // The template calls BuildResultGroupView for each SelectionTabResultGroup it
            // renders.
            Resources.Add("SelectionTabResultGroupTemplate",
                new FuncDataTemplate<SelectionTabResultGroup>((_, _) => BuildResultGroupView()));
        }

        private IBrush FindBrush(string key)
        {
            // The dialog's own resources are checked first, then the application's. The result is
            // null when neither has the key or the value found is not an IBrush.
            return (this.FindResource(key) ?? Application.Current?.FindResource(key)) as IBrush;
        }
    }
}
