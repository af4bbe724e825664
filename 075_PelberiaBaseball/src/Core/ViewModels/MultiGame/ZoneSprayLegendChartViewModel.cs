/*
 * Drives a chart legend's show/hide state, with the flag's storage left to subclasses through
 * GetIsLegendVisible and SetIsLegendVisible. Two commands flip the flag, each enabled only when it
 * would change it. The setter raises changing and changed notifications around the subclass
 * setter.
 */
using System.Reactive;
using ReactiveUI;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public abstract class ZoneSprayLegendChartViewModel :
	ViewModelBase<ZoneSprayChart>
{
	private readonly ReactiveCommand<Unit> _showLegendCommand;
	private readonly ReactiveCommand<Unit> _hideLegendCommand;


	protected ZoneSprayLegendChartViewModel()
	{
		// Enabled only while the legend is hidden, because the observable negates IsLegendVisible.
		_showLegendCommand = ReactiveCommandFactory.Create(
			this.WhenAnyValue(vm => vm.IsLegendVisible, val => !val),
			() =>
			{
				IsLegendVisible = true;
			});
		// Enabled only while the legend is visible.
		_hideLegendCommand = ReactiveCommandFactory.Create(
			this.WhenAnyValue(vm => vm.IsLegendVisible),
			() =>
			{
				IsLegendVisible = false;
			});
	}

	protected abstract bool GetIsLegendVisible();
	protected abstract void SetIsLegendVisible(bool value);

	public bool IsLegendVisible
	{
		get => GetIsLegendVisible();
		set
		{
			// Equal values return early, so setting true while already true raises no
			// notifications.
			if (GetIsLegendVisible() == value)
			{
				return;
			}

			this.RaisePropertyChanging();
			SetIsLegendVisible(value);
			this.RaisePropertyChanged();
		}
	}

	// -----------------------------------------------------------------
	// --------------------------- Commands ----------------------------
	// -----------------------------------------------------------------
	public System.Windows.Input.ICommand ShowLegendCommand => _showLegendCommand;
	public System.Windows.Input.ICommand HideLegendCommand => _hideLegendCommand;

	// -----------------------------------------------------------------
	// -------------------------- Overrides ----------------------------
	// -----------------------------------------------------------------
	protected override void OnModelChanged()
	{
		base.OnModelChanged();

		// Raised because the getter reads from the subclass, whose value can change without
		// passing through this setter.
		this.RaisePropertyChanged(nameof(IsLegendVisible));
	}
}
