/*
 * Declares helpers that turn video assets into CustomerClip and CustomerEdit objects and save
 * them. CreateEdit yields a string, clips are built with an editId string, and AddClipToEdit adds
 * a clip to an edit by DocumentRef.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.Games;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Baseball.Video.EditorApp
{
    public interface IManageClipEdits
    {
        Task AddClipToEdit(CustomerClip customerClip, DocumentRef edit);

        Task<string> CreateEdit(CustomerEdit customerEdit);

        Dictionary<string, object> BuildEventData(VideoAsset asset, bool? isPitcher = null);

        CustomerClip BuildCustomerClip(VideoAsset asset, string editId, string angleName, bool? isPitcher = null);

        CustomerEdit BuildCustomerEdit(string title);
    }
}
