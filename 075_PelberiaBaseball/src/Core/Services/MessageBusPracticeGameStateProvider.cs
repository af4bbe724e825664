/*
 * Practice-session game state provider: it adds two practice channels and one plain flag on top of
 * the channels supplied by the common game base class. The base constructor receives the bus
 * first. The two new channels then reuse the inherited _contract prefix, so their names follow the
 * same scheme as the base channels. The parameterless constructor uses the global bus.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using System;

namespace Pelberia.Baseball.Core.Services
{
    public sealed class MessageBusPracticeGameStateProvider : CommonGameStateProvider<PracticeSession>, IPracticeGameStateProvider
    {
        #region Constructor

        public MessageBusPracticeGameStateProvider() : this(MessageBus.Current) { }

        public MessageBusPracticeGameStateProvider(IMessageBus bus) : base(bus)
        {
            if (bus == null)
            {
                throw new ArgumentNullException(nameof(bus));
            }

            // _contract is inherited from the base class. It must already be set by base(bus)
            // before these names are built.
            OpenAndPlayVideos = new MessageBusStateMessage<PracticeSession>(bus, _contract + nameof(OpenAndPlayVideos));
            ClearGameContext = new MessageBusStateMessage(bus, _contract + nameof(ClearGameContext));
        }

        #endregion // Constructor

        #region IGameStateProvider

		public IStateMessage<PracticeSession> OpenAndPlayVideos { get; }

        /// <summary>
        /// A plain settable flag rather than a bus channel. Its value lives only on this instance
        /// and is not broadcast to subscribers.
        /// </summary>
        public bool IsOpeningVideoFromSessionList { get; set; }

        public IStateMessage ClearGameContext { get; }

        #endregion // IGameStateProvider
    }
}
