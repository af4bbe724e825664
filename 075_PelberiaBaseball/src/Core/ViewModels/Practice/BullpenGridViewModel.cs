/*
 * Grid for bullpen sessions with no behaviour of its own; sorting, selection and video playback
 * all come from GridViewModelBase.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.Practice
{
	public class BullpenGridViewModel : GridViewModelBase
	{
		public BullpenGridViewModel(IReactiveDerivedList<SelectablePracticeSessionViewModel> sessions, IPracticeGameStateProvider stateProvider)
			: base(sessions, stateProvider)
		{
		}
	}
}
