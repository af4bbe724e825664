namespace Pelberia.Baseball.App.Practice
{
    using Avalonia.Controls;

    public partial class BullpenView : UserControl
    {
        public BullpenView()
        {
            // Loads the paired markup; without this call the view renders nothing.
            InitializeComponent();
        }
    }
}
