/*
 * Abstracts copying a string of text to the clipboard.
 */
namespace Pelberia.VideoExpress.Services
{
    public interface IClipboardService
    {
        void CopyToClipboard(string text);
    }
}
