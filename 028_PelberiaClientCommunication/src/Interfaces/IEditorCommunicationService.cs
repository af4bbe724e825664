/*
 * Extends the base editor contract with two ways to open an edit in the editor: by its id, or by
 * sending the edit and optional clips.
 */
using System.Threading.Tasks;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Client.Communication.Model;
using LanvaLix.Editor;
using System.Collections.Generic;
using System.Web;

namespace Pelberia.Client.Communication.Interfaces
{
    public interface IEditorCommunicationService: IEditorCommunicationServiceBase
    {
        Task SendEditAsync(string editId);
        Task SendEditAsync(CustomerEdit edit, IEnumerable<CustomerClip>clips = null);
    }
}
