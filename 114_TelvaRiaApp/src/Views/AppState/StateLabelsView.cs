/*
 * A reusable labels control that loads its XAML layout and exposes three styled properties: the
 * label list, a read-only flag and placeholder text. Each CLR property only wraps GetValue and
 * SetValue, so values set through bindings, styles or code all land in the same store.
 */
namespace TelvaRia.App.Views.AppState
{
    using System.Collections.Generic;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Markup.Xaml;

    public class StateLabelsView : UserControl
    {
        /// <summary>
        /// Falls back to "Add Labels..." when nothing sets a value.
        /// </summary>
        public static readonly StyledProperty<string> NoLabelsPlaceholderProperty =
            AvaloniaProperty.Register<StateLabelsView, string>(nameof(NoLabelsPlaceholder), "Add Labels...");

        /// <summary>
        /// Registered without a default, so Labels is null until a value is set.
        /// </summary>
        public static readonly StyledProperty<IEnumerable<string>> LabelsProperty =
            AvaloniaProperty.Register<StateLabelsView, IEnumerable<string>>(nameof(Labels));

        /// <summary>
        /// Defaults to false unless a value is set.
        /// </summary>
        public static readonly StyledProperty<bool> IsReadOnlyProperty =
            AvaloniaProperty.Register<StateLabelsView, bool>(nameof(IsReadOnly), false);

        public StateLabelsView()
        {
            this.InitializeComponent();
        }

        public string NoLabelsPlaceholder
        {
            get => GetValue(NoLabelsPlaceholderProperty);
            set => SetValue(NoLabelsPlaceholderProperty, value);
        }

        public IEnumerable<string> Labels
        {
            get => GetValue(LabelsProperty);
            set => SetValue(LabelsProperty, value);
        }

        public bool IsReadOnly
        {
            get => GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
