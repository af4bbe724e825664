using static Pelberia.Editor.Model.Constants;
using Pelberia.Editor.Services.Sports;
using LanvaLix.Editor;

namespace Pelberia.Editor.Services.Sports
{
    /// <summary>
    /// Handles specific requirements for content types that are generic so there is no need for a specific content adadpter
    /// </summary>
    public class GenericSportsContentAdapter : SportsContentAdapter
    {
        /// <summary>
        /// Create instances of a generic sports content adapter
        /// </summary>
        public GenericSportsContentAdapter(string sport)
        {
            // The sport name is fixed for the adapter's lifetime.
            Sport = sport;
        }

        /// <inheritdoc/>
        public override string Sport { get; }

    }
}
