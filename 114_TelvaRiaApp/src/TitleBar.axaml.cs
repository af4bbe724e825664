using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace TelvaRia.App
{
    public partial class TitleBar : UserControl
    {
        /// <summary>
        /// Loads the markup for this title bar.
        /// </summary>
        public TitleBar()
            : base()
        {
            InitializeComponent();
        }
    }
}
