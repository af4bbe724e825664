/*
 * Buckets how often something happens, in value order from Rare to Often.
 */
namespace LanvaLix.Basketball.Statements;

public enum FrequencyBucket
{
    Unknown,
    Rare,
    Infrequent,
    Normal,
    Often
}
