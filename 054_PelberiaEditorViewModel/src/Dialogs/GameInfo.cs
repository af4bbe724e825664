/*
 * Groups a game's date, name, score text and Game object in one ReactiveUI object.
 */
using ReactiveUI;
using LanvaLix.Sport;
using System;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class GameInfo : ReactiveObject
{
	public DateTime Date { get; set; }
	public string GameName { get; set; }
	public string Score { get; set; }
	public Game Game { get; set; }
}
