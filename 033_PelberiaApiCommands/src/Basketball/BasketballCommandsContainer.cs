/*
 * Gathers the basketball command objects behind one IBasketballCommandsContainer, so a caller can
 * reach every basketball operation through a single object. Each command object arrives through
 * the constructor and is exposed by a get-only property. The set of commands is therefore fixed
 * once the container is built, and every read returns the instance that was passed in.
 */
using Pelberia.Api.Commands.Basketball;

namespace Pelberia.Api.Commands.Basketball
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="BasketballCommandsContainer"]/*'/>
    /// </summary>
    public class BasketballCommandsContainer : IBasketballCommandsContainer
    {
        /// <inheritdoc/>
        public IBoxscoresCommands Boxscores { get; }
        /// <inheritdoc/>
        public IPlaylistsCommands Playlists { get; }
        /// <inheritdoc/>
        public IReportsCommands Reports { get; }
        /// <inheritdoc/>
        public IPossessionEventsCommands PossessionEvents { get; }

        /// <inheritdoc/>
        public IPlayersCommands Players { get; }

        /// <inheritdoc/>

        public ICustomerTagsCommands CustomerTags { get; }

        /// <inheritdoc/>
        public IBasketballLeaguesCommands BasketballLeagues { get; }
        /// <inheritdoc/>
        public IBasketballCompetitionsCommands BasketballCompetitions { get; }
        /// <inheritdoc/>
        public IBasketballConferencesCommands BasketballConferences { get; }
        /// <inheritdoc/>
        public IBasketballDivisionsCommands BasketballDivisions { get; }
        /// <inheritdoc/>
        public IBasketballTeamsCommands BasketballTeams { get; }

        /// <inheritdoc/>
        public IBasketballAnnotationCommands Annotations { get; }

        /// <summary>
        /// Takes one command object for each of the twelve properties, in the same order the
        /// properties are declared. No argument is checked, so a null is stored as given and only
        /// shows up when a caller uses that property.
        /// </summary>
        public BasketballCommandsContainer(IBoxscoresCommands boxscores,
            IPlaylistsCommands playlists,
            IReportsCommands reports,
            IPossessionEventsCommands possessionEvents,
            IPlayersCommands players,
            ICustomerTagsCommands customerTags,
            IBasketballLeaguesCommands basketballLeagues,
            IBasketballCompetitionsCommands basketballCompetitions,
            IBasketballConferencesCommands basketballConferences,
            IBasketballDivisionsCommands basketballDivisions,
            IBasketballTeamsCommands basketballTeams,
            IBasketballAnnotationCommands annotations)
        {
            // The properties have no setter, so C# allows them to be assigned only here; these
            // assignments are the only writes they ever receive.
            Boxscores = boxscores;
            Playlists = playlists;
            Reports = reports;
            PossessionEvents = possessionEvents;
            Players = players;
            CustomerTags = customerTags;
            BasketballLeagues = basketballLeagues;
            BasketballCompetitions = basketballCompetitions;
            BasketballConferences = basketballConferences;
            BasketballDivisions = basketballDivisions;
            BasketballTeams = basketballTeams;
            Annotations = annotations;
        }
    }
}
