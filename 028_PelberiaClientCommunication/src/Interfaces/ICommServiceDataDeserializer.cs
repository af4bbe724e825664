/*
 * Declares the contract for reading an edit data model back from a given file location.
 */
using Pelberia.Client.Communication.Model;

namespace Pelberia.Client.Communication.Interfaces
{
    public interface ICommServiceDataDeserializer
    {
        EditDataModel Deserialize(string fileLocation);
    }
}
