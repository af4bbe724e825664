/*
 * Models one numbered group inside a practice session, holding its owner, players, workout labels
 * and asset ids. It also provides a comparer that orders groups by Index and a clone method that
 * shares some collections with the original.
 */
#nullable enable

using Pelberia.Baseball.Model.Games;
using System.Collections.Generic;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.Practice;

public class PracticeSessionGroup : Entity
{
    public PracticeSession Session { get; set; }

    public bool IsRemoved { get; set; } = false;
    public int Index { get; set; }
    public OwnerInfo? Owner { get; set; }
    public List<Player>? Players { get; set; }
    public List<TrainingWorkoutLabel>? Labels { get; set; }
    public List<string> AssetIds { get; set; }

    /// <summary>
    /// Chains to the full constructor with EntityId.Empty as the id.
    /// </summary>
    public PracticeSessionGroup(PracticeSession session, int index)
        : this(EntityId.Empty, session, index)
    {
    }

    public PracticeSessionGroup(EntityId id, PracticeSession session, int index)
    {
        this.Id = id;
        this.Session = session;
        this.Index = index;
        // All three lists start empty, so callers can add items without checking for null first.
        this.Labels = new List<TrainingWorkoutLabel>();
        this.Players = new List<Player>();
        this.AssetIds = new List<string>();
    }

    internal static readonly IComparer<PracticeSessionGroup> ComparerByIndex = new SelectorComparer<PracticeSessionGroup, int>(g => g.Index, false);
    
    public PracticeSessionGroup Clone()
    {
        // The clone reuses the same Owner, AssetIds and Players references as the original, so
        // changes to those lists show up in both; Labels gets a new empty list from the
        // constructor.
        var p = new PracticeSessionGroup(this.Id, this.Session, this.Index)
        {
            Owner = this.Owner,
            AssetIds = this.AssetIds,
            Players = this.Players
        };
        return p;
    }

    public override string ToString()
    {
        // Uses Players with the null-forgiving operator, relying on the constructors having set
        // it.
        return $"Group {this.Index} ({this.Players!.Count} players)";
    }
}
