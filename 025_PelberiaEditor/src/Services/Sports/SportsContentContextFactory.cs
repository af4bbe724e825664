/*
 * Chooses the content context for a sport: "Basketball" gets the basketball context, and any other
 * name gets a generic context carrying that name. GetDefault reads the current user through the
 * delegate on each call.
 */
using System;
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure.Extensions;

namespace Pelberia.Editor.Services.Sports
{
    /// <inheritdoc/>
    public class SportsContentContextFactory : ISportsContentContextFactory
    {
        private readonly Func<IUserContext> _userContext;

        /// <summary>
        /// Create a new context factory
        /// </summary>
        public SportsContentContextFactory(Func<IUserContext> userContext)
        {
            _userContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
        }

        /// <inheritdoc/>
        public ISportsContentContext GetBySport(string sport)
        {
            // Matching is case-sensitive, so "basketball" falls through to the generic context.
            switch (sport)
            {
                case "Basketball":
                    return new BasketballSportsContentContext();
                default:
                    return new GenericSportsContentContext(sport);
            }
        }

        /// <inheritdoc/>
        public ISportsContentContext GetDefault()
        {
            var user = _userContext();
            // A missing default sport becomes an empty name and therefore a generic context.
            return GetBySport(user.Current.DefaultSport?.Name ?? string.Empty);
        }
    }
}
