/*
 * Grid view model for batting practice sessions; it adds nothing of its own and gets all sorting,
 * selection and video playback from GridViewModelBase.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.Practice
{
	public class BattingPracticeGridViewModel : GridViewModelBase
	{
		public BattingPracticeGridViewModel(IReactiveDerivedList<SelectablePracticeSessionViewModel> sessions, IPracticeGameStateProvider stateProvider)
			: base(sessions, stateProvider)
		{
		}
	}
}
