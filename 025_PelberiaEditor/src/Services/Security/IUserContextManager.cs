using Pelberia.Data;
using LanvaLix.Security;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Services.Security
{
    using Sport = LanvaLix.Sport.Sport;
    /// <summary>
    /// Holds the active user profile and that user's sport choices; Current is null until a profile
    /// is set.
    /// </summary>
    public interface IUserContextManager
    {
        /// <summary>
        /// Gets the active profile
        /// </summary>
        IUserProfile? Current { get; }

        /// <summary>
        /// Changes the active profile
        /// </summary>
        /// <param name="userProfile"></param>
        void ChangeProfileTo(IUserProfile userProfile);

        /// <summary>
        /// Sets the <see cref="Loaded"/> event as fired;
        /// </summary>
        void NotifyLoadComplete();

        /// <summary>
        /// Updates the <see cref="SessionAccess"/> for the current user;
        /// </summary>
        void UpdateSession(SessionAccess session);

        /// <summary>
        /// Updates the user's default sport
        /// </summary>
        void UpdateDefaultSport(Sport sport);

        /// <summary>
        /// Gets the user's default sport
        /// </summary>
        Sport? GetDefaultSport();

        /// <summary>
        /// Determines if the user needs to select a sport
        /// </summary>
        /// <param name="sports"></param>
        /// <returns></returns>
        bool NeedsSportSelection(out IEnumerable<Sport>? sports);

        /// <summary>
        /// Indicates the manager is initialized
        /// </summary>
        event Action Loaded;

        /// <summary>
        /// Fired after the current user's Sports have been updated or the user is changed
        /// </summary>
        event Action Changed;
    }
}
