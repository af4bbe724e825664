using ReactiveUI;
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.Practice
{
	/// <summary>
	/// Adds nothing to the base grid; it exists as a distinct type for the simulated game screen.
	/// </summary>
	public class SimGameGridViewModel : GridViewModelBase
	{
		public SimGameGridViewModel(IReactiveDerivedList<SelectablePracticeSessionViewModel> sessions, IPracticeGameStateProvider stateProvider)
			: base(sessions, stateProvider)
		{
		}
	}
}
