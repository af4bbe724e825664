/*
 * Declares the one check every editor communication service offers: whether the editor application
 * is installed.
 */
namespace Pelberia.Client.Communication.Interfaces
{
    public interface IEditorCommunicationServiceBase
    {
        bool IsApplicationInstalled();
    }
}
