/*
 * Defines six fixed ghost-runner players, three for baseball and three for softball, built once as
 * static instances. Callers look them up by sport, by letter, by practice type, by player type or
 * by player id. Each runner's letter fixes its PracticeSessionPlayerType, which in turn fixes its
 * default bat order. Every lookup hands back these same shared objects.
 */
#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Baseball.Model.Games;

#endregion

namespace Pelberia.Baseball.Model.Practice;

public sealed class GhostRunner : Player
{
    #region Constants

    /// <summary>
    /// Static initializers run in textual order. The six runners must be created before the lists
    /// below, and the lists before AllById, or the later initializers would read null.
    /// </summary>
    private static readonly GhostRunner BaseballA = new GhostRunner((EntityId)"64e7124178d0a40e5c5d5f01", (EntityId)"57739b1f5f5e0468149208a3", 'A');
    private static readonly GhostRunner BaseballB = new GhostRunner((EntityId)"64e7124c78d0a40e5c5d5f03", (EntityId)"57739b1f5f5e0468149208a3", 'B');
    private static readonly GhostRunner BaseballC = new GhostRunner((EntityId)"64e7125478d0a40e5c5d5f05", (EntityId)"57739b1f5f5e0468149208a3", 'C');

    private static readonly GhostRunner SoftballA = new GhostRunner((EntityId)"64e738994685390dbd966284", (EntityId)"5ef2280a5c70f1a4f5b0e6ab", 'A');
    private static readonly GhostRunner SoftballB = new GhostRunner((EntityId)"64e738a94685390dbd966286", (EntityId)"5ef2280a5c70f1a4f5b0e6ab", 'B');
    private static readonly GhostRunner SoftballC = new GhostRunner((EntityId)"64e748886107550dcc5c211a", (EntityId)"5ef2280a5c70f1a4f5b0e6ab", 'C');

    private static readonly IReadOnlyList<GhostRunner> BaseballAll =
        [
            BaseballA,
            BaseballB,
            BaseballC,
        ];

    private static readonly IReadOnlyList<GhostRunner> SoftballAll =
        [
            SoftballA,
            SoftballB,
            SoftballC,
        ];

    /// <summary>
    /// Keyed by the raw id string. ToDictionary throws on a repeated id, which would make the
    /// type's static initialization fail.
    /// </summary>
    private static readonly IReadOnlyDictionary<String, GhostRunner> AllById = BaseballAll.Concat(SoftballAll)
        .ToDictionary(x => x.Id.Id);

    #endregion

    /// <summary>
    /// The constructor is private, so only the six instances above exist. Names read "Ghost A",
    /// "Ghost B" and so on, and any letter other than A, B or C throws.
    /// </summary>
    private GhostRunner(EntityId playerId, EntityId sportId, Char letter)
        : base(playerId, sportId, $"Ghost {letter}", $"Ghost {letter}", Hand.None, Hand.None, new DateTime(), null, null, null, null, null, null, FieldPosition)
    {
        PracticePlayerType = letter switch
        {
            'A' => PracticeSessionPlayerType.GhostRunnerA,
            'B' => PracticeSessionPlayerType.GhostRunnerB,
            'C' => PracticeSessionPlayerType.GhostRunnerC,
            _ => throw new ArgumentOutOfRangeException(nameof(letter)),
        };
    }

    #region Properties

    public PracticeSessionPlayerType PracticePlayerType { get; }

    /// <summary>
    /// Maps A, B and C to 31, 32 and 33. Any other type throws, although the constructor only
    /// assigns those three.
    /// </summary>
    public Int32 DefaultBatOrder => PracticePlayerType switch
    {
        PracticeSessionPlayerType.GhostRunnerA => 31,
        PracticeSessionPlayerType.GhostRunnerB => 32,
        PracticeSessionPlayerType.GhostRunnerC => 33,
        _ => throw new InvalidOperationException()
    };

    #endregion

    #region Methods

    public override String ToString() => LastName;

    #endregion

    #region Static Methods

    public const FieldPosition FieldPosition = FieldPosition.None;

    public static GhostRunner A(Boolean isBaseball) => isBaseball ? BaseballA : SoftballA;

    public static GhostRunner B(Boolean isBaseball) => isBaseball ? BaseballB : SoftballB;

    public static GhostRunner C(Boolean isBaseball) => isBaseball ? BaseballC : SoftballC;

    public static IReadOnlyList<GhostRunner> ForSport(Boolean isBaseball) => isBaseball ? BaseballAll : SoftballAll;

    /// <summary>
    /// SimGame uses all three runners of the sport and Bullpen only runner A. Every other practice
    /// type gets none, returned as an empty array.
    /// </summary>
    public static IReadOnlyList<GhostRunner> ForPractice(PracticeSessionType practiceType, Boolean isBaseball) => practiceType switch
    {
        PracticeSessionType.SimGame => ForSport(isBaseball),
        PracticeSessionType.Bullpen => [A(isBaseball)],
        _ => Array.Empty<GhostRunner>()
    };

    /// <summary>
    /// Null, empty or whitespace ids return null before the lookup, since a null key would make the
    /// lookup throw. Unknown ids also give null.
    /// </summary>
    public static GhostRunner? ByPlayerId(String? playerId) => !String.IsNullOrWhiteSpace(playerId) ? AllById.GetValueOrDefault(playerId) : null;

    /// <summary>
    /// Picks the runner by type, then by sport. A type other than the three ghost-runner values
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public static GhostRunner ForPlayerType(PracticeSessionPlayerType playerType, Boolean isBaseball) => playerType switch
    {
        PracticeSessionPlayerType.GhostRunnerA => isBaseball ? BaseballA : SoftballA,
        PracticeSessionPlayerType.GhostRunnerB => isBaseball ? BaseballB : SoftballB,
        PracticeSessionPlayerType.GhostRunnerC => isBaseball ? BaseballC : SoftballC,
        _ => throw new ArgumentOutOfRangeException(nameof(playerType), playerType, $"{playerType} is not supported.")
    };

    #endregion
}
