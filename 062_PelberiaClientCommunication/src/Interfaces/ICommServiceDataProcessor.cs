/*
 * Declares Serialize returning a string and Deserialize reading a T from a file location.
 */
namespace Pelberia.Client.Communication.Interfaces
{
  public interface ICommServiceDataProcessor
  {
    string Serialize<T>(T item);

    T Deserialize<T>(string fileLocation) where T : class;
  }
}
