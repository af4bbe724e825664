/*
 * Adds an Events() extension that wraps a TextInputMethodClient for observation.
 */
namespace Avalonia.Input.TextInput
{
	public static class EventExtensions
	{
		public static RxITextInputMethodClientEvents Events(this TextInputMethodClient item)
		{
			return new RxITextInputMethodClientEvents(item);
		}
	}
}
