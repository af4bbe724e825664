/*
 * Groups the quick-select channels for a game screen: tab changes, expansion, filter type, and the
 * selected team, player, player at-bat, inning and inning at-bat. Its only constructor is internal
 * and takes the contract from whoever creates it. Its keys therefore sit inside the owner's
 * namespace instead of under a fixed prefix of their own.
 */
using Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using ReactiveUI;

namespace Pelberia.Baseball.Core.Services
{
    internal sealed class MessageBusQuickSelectGameStateProvider : IQuickSelectGameStateProvider
    {
        internal MessageBusQuickSelectGameStateProvider(IMessageBus bus, string contract)
        {
            // The contract goes through EnsureEndsWith(".") before any key is built, and each key
            // is that result followed by the property name. With the game provider, the input is
            // "MessageBusGameStateProvider.QuickSelect".
            contract = contract.EnsureEndsWith(".");

            TabChanged = new MessageBusStateMessage<GameTeam, bool>(bus, contract + nameof(TabChanged));
            IsExpanded = new MessageBusStateMessage<bool>(bus, contract + nameof(IsExpanded));
            FilterType = new MessageBusStateMessage<QuickSelectFilterType>(bus, contract + nameof(FilterType));

            SelectedTeam =
                new MessageBusStateMessage<GameTeam>(bus, contract + nameof(SelectedTeam));
            SelectedPlayer =
                new MessageBusStateMessage<GamePlayer, QuickSelectFilterType>(bus, contract + nameof(SelectedPlayer));

            DeselectedPlayer =
                new MessageBusStateMessage<GamePlayer>(bus, contract + nameof(DeselectedPlayer));

            SelectedPlayerAtBat =
                new MessageBusStateMessage<AtBat>(bus, contract + nameof(SelectedPlayerAtBat));
            // Carries a player, an at-bat and a filter type together, where SelectedPlayerAtBat
            // carries only the at-bat.
            SelectedPlayerAtBatFilterType =
                new MessageBusStateMessage<GamePlayer, AtBat, QuickSelectFilterType>(bus,
                    contract + nameof(SelectedPlayerAtBatFilterType));

            SelectedInning =
                new MessageBusStateMessage<Inning>(bus, contract + nameof(SelectedInning));
            SelectedInningAtBat =
                new MessageBusStateMessage<AtBat>(bus, contract + nameof(SelectedInningAtBat));
        }

        public IStateMessage<bool> IsExpanded { get; }
        public IStateMessage<GameTeam, bool> TabChanged { get; }
        public IStateMessage<QuickSelectFilterType> FilterType { get; }
        public IStateMessage<GameTeam> SelectedTeam { get; }
        public IStateMessage<GamePlayer, QuickSelectFilterType> SelectedPlayer { get; }
        public IStateMessage<GamePlayer> DeselectedPlayer { get; }
        public IStateMessage<AtBat> SelectedPlayerAtBat { get; }
        public IStateMessage<GamePlayer, AtBat, QuickSelectFilterType> SelectedPlayerAtBatFilterType { get; }
        public IStateMessage<Inning> SelectedInning { get; }
        public IStateMessage<AtBat> SelectedInningAtBat { get; }
    }
}
