/*
 * Tells whether a message's content is plain text or Markdown.
 */
namespace Pelberia.Editor.ViewModel.Dialogs
{
	public enum MessageContentFormat
	{
		PlainText,
		Markdown
	}
}
