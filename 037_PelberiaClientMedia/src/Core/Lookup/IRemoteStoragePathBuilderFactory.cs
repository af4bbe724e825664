/*
 * Declares a factory whose Create method returns an IRemoteStoragePathBuilder.
 */
namespace Pelberia.Client.Media.Core.Lookup
{
    public interface IRemoteStoragePathBuilderFactory
    {
        IRemoteStoragePathBuilder Create();
    }
}
