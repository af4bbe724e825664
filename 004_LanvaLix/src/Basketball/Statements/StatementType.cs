/*
 * Ranks a statement from KeyWeakness through Normal to KeyStrength; Undefined is zero.
 */
namespace LanvaLix.Basketball.Statements;

public enum StatementType
{
    Undefined,
    KeyWeakness,
    Weakness,
    Normal,
    Strength,
    KeyStrength
}
