/*
 * A StreamWriter that passes every constructor through to the base class and whose Dispose tries a
 * second time if the first dispose throws, then rethrows the original exception.
 */
using System.Text;

namespace Pelberia.Editor.Infrastructure.Utilities;

public class SaferDisposeStreamWriter : StreamWriter, IDisposable
{
    public SaferDisposeStreamWriter(Stream stream) : base(stream)
    {
    }

    public SaferDisposeStreamWriter(Stream stream, Encoding encoding) : base(stream, encoding)
    {
    }

    public SaferDisposeStreamWriter(Stream stream, Encoding encoding, int bufferSize) : base(stream, encoding,
        bufferSize)
    {
    }

    public SaferDisposeStreamWriter(Stream stream, Encoding encoding, int bufferSize, bool leaveOpen) : base(stream,
        encoding, bufferSize, leaveOpen)
    {
    }

    public SaferDisposeStreamWriter(string path) : base(path)
    {
    }

    public SaferDisposeStreamWriter(string path, bool append) : base(path, append)
    {
    }

    public SaferDisposeStreamWriter(string path, bool append, Encoding encoding) : base(path, append, encoding)
    {
    }

    public SaferDisposeStreamWriter(string path, bool append, Encoding encoding,
        int bufferSize) : base(path, append, encoding, bufferSize)
    {
    }

    /// <summary>
    /// Because it is declared with new, this method runs only when called through this type or
    /// through the re-implemented IDisposable, as in a using statement. A call through a
    /// StreamWriter or TextWriter reference runs the base Dispose instead.
    /// </summary>
    public new void Dispose()
    {
        try
        {
            base.Dispose();
        }
        catch
        {
            // If this second Dispose also throws, its exception propagates in place of the first
            // one.
            base.Dispose();
            throw;
        }
    }
}
