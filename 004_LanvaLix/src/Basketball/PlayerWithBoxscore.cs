/*
 * A player document reference with name fields and that player's list of PlayerBoxscore rows.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Basketball;

public class PlayerWithBoxscore : DocumentRef
{
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public String Name { get; set; }
	public List<PlayerBoxscore> Boxscore { get; set; }
}
