/*
 * Extends the base editor contract with two requests: creating a team-source edit from an asset,
 * and appending an asset to an existing edit, each with an optional expected app data folder.
 */
using System.Threading.Tasks;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Client.Communication.Model;
using LanvaLix.Editor;
using System.Web;

namespace Pelberia.Client.Communication.Interfaces
{
    public interface IEditorCommunicationExtendedService : IEditorCommunicationServiceBase
    {
        Task SendCreateTeamSourceEdit(string assetId, string title, string sportId, string recordingSource, bool autoPlay, string expectedAppDataFolder=null);
        Task SendAppendAssetToEdit(string editId, string assetId, string title, string expectedAppDataFolder=null);
    }
}
