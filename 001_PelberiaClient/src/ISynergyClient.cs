/*
 * Declares the client surface for the Pelberia API: one command container per service area,
 * sign-in and session calls, a way to cancel pending requests, and a generic typed GET. Baseball
 * and Softball share one generic container interface and differ only in their type arguments.
 * Through IDisposable, callers can dispose the client when they are done with it.
 */
using Pelberia.Api.Commands.Assets;
using Pelberia.Api.Commands.Config;
using Pelberia.Api.Commands.Encode;
using Pelberia.Api.Commands.Security;
using Pelberia.Api.Commands.Sport;
using Pelberia.Api.Commands.Basketball;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Api.Commands.VideoAnalysis;
using Pelberia.Api.Commands.Mobile;
using Pelberia.Api.Commands.Scraped;
using Pelberia.Api.Commands.Operations;
using Pelberia.Api.Commands.OperationsLegacy;
using Pelberia.Api.Commands.Tagging;
using Pelberia.Api.Commands.Notification;
using Pelberia.Api.Commands.Ticketing;
using LanvaLix.Security;
using Pelberia.Api.Commands.Editor;
using System.Threading.Tasks;
using System;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Softball.Consolidated;
using LanvaLix;

namespace Pelberia.Client
{
    public interface ISynergyClient:IDisposable
    {
        ISportCommandsContainer Sport { get; }
        IBasketballCommandsContainer Basketball { get; }
        /// <summary>
        /// The same container interface is closed over baseball entity types here and over softball
        /// ones on the next line, so command code written against it serves both sports.
        /// </summary>
        IBaseballCommandsContainer<BaseballPlayer, BaseballGame, BaseballGamePlayer, BaseballTeamRoster, BaseballEventEntity> Baseball { get; }
        IBaseballCommandsContainer<SoftballPlayer, SoftballGame, SoftballGamePlayer, SoftballTeamRoster, SoftballEventEntity> Softball { get; }
        ISecurityCommandsContainer Security { get; }
        IEditorCommandsContainer Editor { get; }
        IEncodeCommandsContainer Encode { get; }
        IConfigCommandsContainer Config { get; }
        IAssetsCommandsContainer Asset { get; }
        IMobileCommandsContainer Mobile { get; }
        IScrapedCommandsContainer Scraped { get; }
        IOperationsCommandsContainer Operations { get; }
        IOperationsLegacyCommandsContainer OperationsLegacy { get; }
        ITaggingCommandsContainer Tagging { get; }
        INotificationCommandsContainer Notification { get; }
        ITicketingCommandsContainer Ticketing { get; }
        IVideoAnalysisCommandsContainer VideoAnalysis { get; }

        /// <summary>
        /// Login takes a user name, password and SynergySite and returns a LoginResult, while
        /// Authenticate takes a whole LoginRequest and returns only a flag; SetAccessToken is
        /// synchronous and takes a token string directly.
        /// </summary>
        Task<LoginResult> Login(string userName, string password, SynergySite synergySite);
        void SetAccessToken(string accessToken);
        Task Logout();
        Task<AccessToken> VerifyCode(VerifyCode code);
        Task<bool> Authenticate(LoginRequest login);
        Task<SessionAccess> CheckAccess();
        Task<bool> SendCodeToEmail();
        /// <summary>
        /// Like SetAccessToken, this is synchronous; every other operation here returns a task.
        /// </summary>
        void CancelPendingRequests();

        /// <summary>
        /// Sends a GET to a route under the baseball service's base address (see ApiRoutes, with
        /// its query built by UrlHelper) and reads the typed response.
        /// </summary>
        Task<Response<T>> Get<T>(string route, System.Threading.CancellationToken cancellationToken = default);
    }
}
