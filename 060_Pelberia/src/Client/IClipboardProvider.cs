/*
 * Declares asynchronous clipboard access for text, image bytes and file lists, with availability
 * checks.
 */
namespace Pelberia.Client;

public interface IClipboardProvider
{
    Task SetClipboard(string content);
    Task SetClipboardImage(byte[] image);
    Task<byte[]?> GetClipboardImage();
    Task<bool> HasClipboardImage();
    Task<string[]?> GetClipboardFiles();
    Task<bool> HasClipboardFiles();
}
