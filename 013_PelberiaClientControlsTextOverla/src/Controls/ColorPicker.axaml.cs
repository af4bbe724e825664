/*
 * A user control with no code-behind logic, whose content is built from its paired XAML markup
 * when constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls
{
	public partial class ColorPicker : UserControl
	{
		/// <summary>
		/// Fills this instance from its matching .axaml markup.
		/// </summary>
		private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

		public ColorPicker()
		{
			InitializeComponent();
		}
	}
}
