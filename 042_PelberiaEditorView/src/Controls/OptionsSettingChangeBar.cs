using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Editor.View.Controls
{
    /// <summary>
    /// The thin bar the options dialog shows beside a changed setting (its footer's unsaved-changes notice):
    /// drawn in the accent colour while IsChanged, otherwise empty.
    /// </summary>
    public class OptionsSettingChangeBar : Border
    {
        public static readonly StyledProperty<bool> IsChangedProperty =
            AvaloniaProperty.Register<OptionsSettingChangeBar, bool>(nameof(IsChanged));

        public bool IsChanged
        {
            get => GetValue(IsChangedProperty);
            set => SetValue(IsChangedProperty, value);
        }

        static OptionsSettingChangeBar()
        {
            IsChangedProperty.Changed.AddClassHandler<OptionsSettingChangeBar>((bar, _) => bar.Update());
        }

        public OptionsSettingChangeBar()
        {
            Width = 3;
            Update();
        }

        private void Update() => Background = IsChanged ? Brushes.DodgerBlue : Brushes.Transparent;
    }
}
