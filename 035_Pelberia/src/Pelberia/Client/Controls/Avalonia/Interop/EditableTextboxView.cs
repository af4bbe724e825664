/*
 * Interop view that hosts an ExtendedTextBox, initialized in its constructor.
 */
namespace Pelberia.Client.Controls.Avalonia.Interop;

public class EditableTextboxView : AvaloniaInteropControlView<ExtendedTextBox>
{
	public EditableTextboxView()
	{
		Initialize();
	}
}
