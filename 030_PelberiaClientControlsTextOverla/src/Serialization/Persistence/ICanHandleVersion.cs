/*
 * Lets a deserializer report whether it reads a given persisted version string.
 */
namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public interface ICanHandleVersion
{
    bool CanHandle(string version);
}
