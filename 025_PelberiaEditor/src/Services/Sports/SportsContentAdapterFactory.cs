/*
 * Chooses the clip adapter for the sport names "Basketball", "Hockey" and "Football", and falls
 * back to a generic adapter that keeps the given name. GetDefault resolves the user context at
 * call time and uses the current user's default sport.
 */
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using System;

namespace Pelberia.Editor.Services.Sports
{
    /// <inheritdoc/>
    public class SportsContentAdapterFactory : ISportsContentAdapterFactory
    {
        /// <summary>
        /// Held as a delegate, so the user is read on each GetDefault call rather than once at
        /// construction.
        /// </summary>
        private readonly Func<IUserContext> _userContext;
        private readonly IdFactory _idFactory;
        private readonly ITagHierarchyRepository _tagHierarchyRepository;

        /// <summary>
        /// Create a new Factory with arguments up a reference
        /// </summary>
        public SportsContentAdapterFactory(Func<IUserContext> userContext, IdFactory idFactory, ITagHierarchyRepository tagHierarchyRepository)
        {
            _userContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
            _idFactory = idFactory;
            _tagHierarchyRepository = tagHierarchyRepository;
        }

        /// <inheritdoc/>
        public ISportsContentAdapter GetBySport(string sport)
        {
            switch (sport)
            {
                case "Basketball":
                    // Each call builds a new adapter, and the hockey adapter loads tag hierarchies
                    // in its constructor, so each hockey request reads the repository again.
                    return new BasketballSportsContentAdapter(_idFactory, _tagHierarchyRepository);
                case "Hockey":
                    return new HockeySportsContentAdapter(_idFactory, _tagHierarchyRepository);
                case "Football":
                    return new FootballSportsContentAdapter();
                default:
                    return new GenericSportsContentAdapter(sport);
            }
        }

        /// <inheritdoc/>
        public ISportsContentAdapter GetDefault()
        {
            var user = _userContext();
            // A user with no default sport gets a generic adapter with an empty sport name.
            return GetBySport(user.Current.DefaultSport?.Name ?? string.Empty);
        }
    }
}
