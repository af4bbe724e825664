/*
 * Modal layer whose hit testing is handed to HitTestCustom on its root panel's children. A point
 * counts as a hit only when that check on the children reports one.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Rendering;
using Avalonia.VisualTree;

namespace TelvaRia.App.Views.Modals
{
    public class ModalsLayerView : UserControl, ICustomHitTest
    {
        private readonly Panel _root;

        public ModalsLayerView()
        {
            InitializeComponent();
            _root = this.Get<Panel>("root");
        }

        public bool HitTest(Point point)
        {
            return _root.Children.HitTestCustom(point);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
