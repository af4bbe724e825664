/*
 * Creates the message-bus channels that game screens use to share the loaded game, its innings and
 * at-bats, the current selections, the highlighted pitch, display toggles and video requests.
 * CommonGameStateProvider<T> builds every channel in its constructor, giving each key the runtime
 * type name plus a dot as a prefix, and nests a quick-select provider under that same prefix.
 * MessageBusGameStateProvider fixes T to Game and adds selected-game and excluded-game channels
 * using the inherited prefix, so all its keys share one namespace.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using ReactiveUI;

namespace Pelberia.Baseball.Core.Services
{
    public class CommonGameStateProvider<T> : ICommonGameStateProvider<T>
        where T : Game
    {
        /// <summary>
        /// Protected so that subclasses can add channels under the same prefix, as
        /// MessageBusGameStateProvider does once the base constructor has set it.
        /// </summary>
        protected readonly string _contract;

        public CommonGameStateProvider(IMessageBus bus)
        {
            if (bus == null) throw new ArgumentNullException(nameof(bus));
            // GetType() gives the runtime type, so for a MessageBusGameStateProvider the Game key
            // is "MessageBusGameStateProvider.Game"; two providers of the same runtime type on one
            // bus therefore share every channel.
            _contract = $"{GetType().Name}.";

            Game = new MessageBusStateMessage<T>(bus, _contract + nameof(Game));
            InningViewModels =
                new MessageBusStateMessage<IReactiveList<InningViewModel<T>>>(bus,
                    _contract + nameof(InningViewModels));

            SelectedInningHalves =
                new MessageBusStateMessage<IReadOnlyReactiveList<ISelectableModel<InningHalf>>>(bus,
                    _contract + nameof(SelectedInningHalves));
            SelectedInningHalf =
                new MessageBusStateMessage<ISelectableModel<InningHalf>>(bus, _contract + nameof(SelectedInningHalf));
            SelectedAtBats =
                new MessageBusStateMessage<IEnumerable<ISelectableModel<AtBat>>>(bus, _contract + nameof(SelectedAtBats));
            SelectedAtBat = new MessageBusStateMessage<ISelectableModel<AtBat>>(bus, _contract + nameof(SelectedAtBat));
            HighlightedPitch =
                new MessageBusStateMessage<Pitch>(bus, _contract + nameof(HighlightedPitch));
            IsPitchTypeKeyVisible =
                new MessageBusStateMessage<bool>(bus, _contract + nameof(IsPitchTypeKeyVisible));

            DisplayPickoffAttempts =
                new MessageBusStateMessage<bool>(bus, _contract + nameof(DisplayPickoffAttempts));
            IsFilterActive =
                new MessageBusStateMessage<bool>(bus, _contract + nameof(IsFilterActive));

            SelectedPitchViewModelWrapper =
                new MessageBusStateMessage<PitchViewModelWrapper>(bus, _contract + nameof(SelectedPitchViewModelWrapper));

            AtBatDetailsTabStripType =
                new MessageBusStateMessage<int>(bus, _contract + nameof(AtBatDetailsTabStripType));

            // A single channel that carries three values together: two teams and a game of type T.
            UserSelectedGame =
                new MessageBusStateMessage<Team, Team, T>(bus, _contract + nameof(UserSelectedGame));

            PlayVideos = new MessageBusStateMessage<T>(bus, _contract + nameof(PlayVideos));

            // The nested provider receives "<prefix>QuickSelect" as its contract, for example
            // "MessageBusGameStateProvider.QuickSelect", and builds its own keys from it.
            QuickSelect = new MessageBusQuickSelectGameStateProvider(bus, _contract + nameof(QuickSelect));
        }

        public IQuickSelectGameStateProvider QuickSelect { get; }
        public IStateMessage<T> Game { get; }
        public IStateMessage<Pitch> HighlightedPitch { get; }
        public IStateMessage<ISelectableModel<AtBat>> SelectedAtBat { get; }
        public IStateMessage<ISelectableModel<InningHalf>> SelectedInningHalf { get; }
        public IStateMessage<IReactiveList<InningViewModel<T>>> InningViewModels { get; }
        public IStateMessage<IEnumerable<ISelectableModel<AtBat>>> SelectedAtBats { get; }
        public IStateMessage<IReadOnlyReactiveList<ISelectableModel<InningHalf>>> SelectedInningHalves { get; }
        public IStateMessage<bool> IsPitchTypeKeyVisible { get; }
        public IStateMessage<bool> DisplayPickoffAttempts { get; }
        public IStateMessage<bool> IsFilterActive { get; }
        public IStateMessage<PitchViewModelWrapper> SelectedPitchViewModelWrapper { get; }
        public IStateMessage<int> AtBatDetailsTabStripType { get; }
        public IStateMessage<Team, Team, T> UserSelectedGame { get; }
        public IStateMessage<T> PlayVideos { get; }
    }

    public sealed class MessageBusGameStateProvider : CommonGameStateProvider<Game>, IGameStateProvider
    {
        public MessageBusGameStateProvider()
            : this(MessageBus.Current)
        {
        }

        /// <summary>
        /// The base constructor runs first, so the bus null check and the _contract prefix are both
        /// in place before SelectedGame and ExcludedGame are created.
        /// </summary>
        public MessageBusGameStateProvider(IMessageBus bus)
            : base(bus)
        {
            SelectedGame =
                new MessageBusStateMessage<Game, DataSourceType>(bus, _contract + nameof(SelectedGame));

            ExcludedGame =
                new MessageBusStateMessage<Game>(bus, _contract + nameof(ExcludedGame));
        }

        public IStateMessage<Game, DataSourceType> SelectedGame { get; }
        public IStateMessage<Game> ExcludedGame { get; }
    }
}
