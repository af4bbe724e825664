/*
 * Creates a local path builder for permanent or non-permanent storage.
 */
namespace Pelberia.Client.Media.Core.Lookup
{
  public interface ILocalStoragePathBuilderFactory
  {
    ILocalStoragePathBuilder Create(bool permanent);
  }
}
