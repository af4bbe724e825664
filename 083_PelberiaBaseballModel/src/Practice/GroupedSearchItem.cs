/*
 * A search item that carries a set of team items and copies its own data from one of them.
 */
using System;

namespace Pelberia.Baseball.Model.Practice;

public class GroupedSearchItem : PracticeSessionSearchItem
{
    public GroupedSearchItem(PracticeSessionSearchItem searchItemToInitWith, PracticeSessionSearchItem[] teams)
        : base(searchItemToInitWith)
    {
        Teams = teams;
    }

    /// <summary>
    /// Takes its base data from the first team, so an empty array throws.
    /// </summary>
    public GroupedSearchItem(PracticeSessionSearchItem[] teams)
        : this(teams[0], teams)
    {
    }

    public override Boolean IsGroup => Teams.Length > 1;

    public PracticeSessionSearchItem[] Teams { get; }
}
