/*
 * Builds an IImage by reading it from a stream.
 */
using System.IO;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IImageFactory
{
    IImage CreateFromStream(Stream source);
}
