/*
 * Loads the dialog's markup and then registers, in code, the converters and data templates the
 * dialog looks up by key. These are two time-span formatters, duration, number-comparison, boolean
 * and enum converters, plus three templates. Each template factory ignores its arguments and
 * builds a new control tree every time it is used, binding against the data context it receives.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactions.Custom;
using Avalonia.Xaml.Interactivity;
using JetBrains.Annotations;
using Splat;
using Pelberia.Editor.View.Converters;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Themes.Avalonia;
using Pelberia.Themes.Avalonia.Behaviors.Validation;
using Pelberia.Themes.Avalonia.ValueConverters;

// ReSharper disable once CheckNamespace
namespace Pelberia.Editor.View.Dialogs;

public partial class CreateImportEditDialog : DialogBase
    {
        /// <summary>
        /// Shared by both time-span converters so zero and unavailable values render in the same
        /// layout.
        /// </summary>
        private const string TimeFormat = "hh:mm:ss.f";

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            AddResources();
        }

        private void AddResources()
        {
            Resources.Add("TimeSpanToStringZerosConverter", new TimeSpanToStringConverter
            {
                DefaultValue = TimeSpanToStringConverter.DefaultValueType.Zeros,
                PreferredFormat = TimeFormat
            });
            Resources.Add("TimeSpanToStringNotAvailableConverter", new TimeSpanToStringConverter
            {
                DefaultValue = TimeSpanToStringConverter.DefaultValueType.NotAvailable,
                PreferredFormat = TimeFormat
            });
            // The same converter type with Inverse set gives the opposite boolean, so paired
            // controls can toggle from one duration.
            Resources.Add("InverseDurationToBoolConverter", new DurationToBoolConverter { Inverse = true });
            Resources.Add("DurationToBoolConverter", new DurationToBoolConverter());
            Resources.Add("EqualityToBoolMultiConverter", new EqualityToBoolMultiConverter());
            // With TargetValue 0, a count of 3 gives true and 0 gives false; the LessThanOrEqual
            // instance below gives the exact complement.
            Resources.Add("GreaterThanZeroConverter", new NumberComparatorToBooleanConverter<int>
            {
                ComparatorType = ComparatorType.GreaterThan,
                TargetValue = 0
            });
            Resources.Add("LessThanOrEqualZeroConverter", new NumberComparatorToBooleanConverter<int>
            {
                ComparatorType = ComparatorType.LessThanOrEqual,
                TargetValue = 0
            });
            Resources.Add("BooleanAndConverter", new BooleanAndConverter());
            Resources.Add("ImportActionEnumToStringConverter", new ImportActionEnumToStringConverter());
            Resources.Add("GameTypeToHumanReadableStringConverter", new GameTypeToHumanReadableStringConverter());
            Resources.Add("GameAbbreviationConverter", new GameAbbreviationConverter());
            Resources.Add("MatchingEnumToBoolConverter", new MatchingEnumToBoolConverter());

            // FuncDataTemplate<object> accepts any data item, and the discarded lambda arguments
            // mean the built controls rely only on their inherited data context.
            Resources.Add("DialogButtonsTemplate", new FuncDataTemplate<object>((_, _) => BuildDialogButtons()));
            Resources.Add("GameTypeItemTemplate", new FuncDataTemplate<object>((_, _) => BuildGameTypeText()));
            Resources.Add("NameWithoutExtensionEditTemplate", new FuncDataTemplate<object>((_, _) => BuildNameTextBox()));
        }

        private Control BuildDialogButtons()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                Margin = new Thickness(30, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            var buttons = new ContentControl
            {
                ContentTemplate = (IDataTemplate?)this.FindResource("OkCancelDialogTemplate")
            };
            // Column 2 is the trailing Auto column, so the star column pushes the buttons to the
            // right edge.
            Grid.SetColumn(buttons, 2);
            // A path-less Binding passes the whole data context on as Content, so the OK/Cancel
            // template receives the same object.
            buttons[!ContentControl.ContentProperty] = new Binding();
            grid.Children.Add(buttons);

            return grid;
        }

        private Control BuildGameTypeText()
        {
            var textBlock = new TextBlock();
            // Binds Text to the item itself, which the converter turns into display text.
            textBlock[!TextBlock.TextProperty] = new Binding
            {
                Converter = (IValueConverter?)this.FindResource("GameTypeToHumanReadableStringConverter")
            };
            return textBlock;
        }

        private static Control BuildNameTextBox()
        {
            var textBox = new TextBox();
            textBox.Classes.Add("ToolTipValidationError");

            var validation = new BindingValidationRulesTextBoxBehavior();
            // The binding to NameWithoutExtension sits on the behavior rather than on the TextBox,
            // and the non-empty rule is checked there.
            validation[!BindingValidationRulesTextBoxBehavior.TextProperty] = new Binding("NameWithoutExtension");
            validation.ValidationRules.Add(new NotEmptyStringValidationRule());
            Interaction.GetBehaviors(textBox).Add(validation);

            return textBox;
        }
    }
