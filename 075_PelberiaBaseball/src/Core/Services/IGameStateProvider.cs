using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// This acts as an indirect event aggregator between members of 
/// Core.ViewModels.Games members that will interact with each other.
/// </summary>
public interface IGameStateProvider : ICommonGameStateProvider<Game> {
   /// <summary>
   /// Fires when a user selects a new game to view.
   /// </summary>
   IStateMessage<Game, DataSourceType> SelectedGame { get; }

   /// <summary>
   /// Fires when a user deletes a new game.upload.
   /// </summary>
   IStateMessage<Game> ExcludedGame { get; }
}
