/*
 * Shows a maximized window whose data context is a new HMGridTestViewModel, attaches dev tools and
 * hooks the generateZones button's Click.
 */
using Avalonia.Controls;
using Avalonia;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.App.Test;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;

namespace Pelberia.Baseball.App.Test.Windows
{
	public class HMGridTestWindow : Window
	{
		public HMGridTestWindow()
		{
			this.WindowState = Avalonia.Controls.WindowState.Maximized;
			this.InitializeComponent();

			this.DataContext = new HMGridTestViewModel();
			App.AttachDevTools(this);

			// The XAML must declare a Button named generateZones, or the next line throws.
			var bttn = this.Find<Button>("generateZones");
			bttn.Click += Generate_Click;
		}

		private void Generate_Click(object? sender, RoutedEventArgs e)
		{
		}

		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
