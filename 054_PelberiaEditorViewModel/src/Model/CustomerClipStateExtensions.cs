using System.Linq;
using Pelberia.Data;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Model;

public static class CustomerClipStateExtensions
{
    extension(CustomerClipState clip)
    {
        /// <summary>
        /// A Pelberia clip is one made from the Pelberia site's sport events: it carries sport event
        /// tags (team, player and stat in one tag), so its incidents on several rows share that tag.
        /// </summary>
        public bool IsPelberiaClip => clip.Data?.Tags?.OfType<SportEventTag>().Any() ?? false;
    }
}
