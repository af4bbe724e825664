using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services; 

/// <summary>
/// Game state provider base interface to be used by provider for practice and game
/// </summary>
public interface ICommonGameStateProvider<TModel> where TModel : Game {

   /// <summary>
   /// The event fires when the current game changd
   /// </summary>
   IStateMessage<TModel> Game { get; }

   /// <summary>
   /// Fires when the user highlights a pitch in the game event list.
   /// The user highlighting a pitch will in turn, highlight that pitch 
   /// in the pitch chart.
   /// </summary>
   IStateMessage<Pitch> HighlightedPitch { get; }

   /// <summary>
   /// The event fires when is being selected in the game log
   /// </summary>
   IStateMessage<ISelectableModel<AtBat>> SelectedAtBat { get; }

   /// <summary>
   /// The event fires when the one or more half innings change its selected state, for example by clicking on inning in inning level navigation panel
   /// </summary>
   IStateMessage<IReadOnlyReactiveList<ISelectableModel<InningHalf>>> SelectedInningHalves { get; }

   /// <summary>
   /// The event fires when the selected inning half changes, for example, 
   /// when the user selects the top or bottom of a half inning.
   /// </summary>
   IStateMessage<ISelectableModel<InningHalf>> SelectedInningHalf { get; }

   /// <summary>
   /// The event fires when collection of inningViewModels is updated
   /// </summary>
   IStateMessage<IReactiveList<InningViewModel<TModel>>> InningViewModels { get; }

   /// <summary>
   /// The event fires when collection of selected is updated
   /// </summary>
   IStateMessage<IEnumerable<ISelectableModel<AtBat>>> SelectedAtBats { get; }

   /// <summary>
   /// The event fires when updating the visibility of pitchType legend
   /// </summary>
   IStateMessage<bool> IsPitchTypeKeyVisible { get; }

   /// <summary>
   /// Indicates whether the filter is active or not.
   /// </summary>
   IStateMessage<bool> IsFilterActive { get; }

   /// <summary>
   /// Indicates when the user toggels the pickoffDisplay
   /// </summary>
   IStateMessage<bool> DisplayPickoffAttempts { get; }

   /// <summary>
   /// Fires when the use selects a new pitch
   /// </summary>
   IStateMessage<PitchViewModelWrapper> SelectedPitchViewModelWrapper { get; }

   /// <summary>
   /// Carried as a plain int rather than an enum, so subscribers must agree on what each value
   /// means.
   /// </summary>
   IStateMessage<int> AtBatDetailsTabStripType { get; }

   /// <summary>
   /// Carries two teams together with the chosen game, unlike Game, which carries the game alone.
   /// </summary>
   IStateMessage<Team, Team, TModel> UserSelectedGame { get; }

   /// <summary>
   /// The event fires when attempting to play video asset of selected atbat
   /// </summary>
   IStateMessage<TModel> PlayVideos { get; }

   /// <summary>
   /// Service with quick select state messages
   /// </summary>
   IQuickSelectGameStateProvider QuickSelect { get; }
}
