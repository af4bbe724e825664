using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Timeline
{
    /// <summary>
    /// Provides TimelineSourceEditPerspective for Timeline source based on edit type and tags. 
    /// </summary>
    public interface ITimelineSourceEditPerspectivesProvider
    {
        /// <summary>
        /// Asynchronous so perspectives may depend on loaded game or customer data; returns the
        /// perspectives that apply to the given edit type and tags.
        /// </summary>
        Task<IEnumerable<TimelineSourceEditPerspectiveBase>> GetPerspective(
            EditType editType, 
            IEnumerable<EventTag> tags, 
            GameRef gameData,
            CustomerEditState customerEditState);
    }
}
