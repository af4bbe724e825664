/*
 * Exposes two string properties, Position and Contains, for a hit-test view; each raises a change
 * notification only when its value actually changes.
 */
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Baseball.App.Test;

public class HitTestViewModel : ViewModelBase
{
	public HitTestViewModel()
	{

	}
	private string _position;
	public string Position { get => _position; set => this.RaiseAndSetIfChanged(ref _position, value); }

	private string _contains;
	public string Contains { get => _contains; set => this.RaiseAndSetIfChanged(ref _contains, value); }
}
