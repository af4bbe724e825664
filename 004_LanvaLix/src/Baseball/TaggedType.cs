/*
 * Lists tag kinds, Standard or Continuous, with None as zero.
 */
namespace LanvaLix.Baseball;

public enum TaggedType
{
    None = 0,
    Standard = 1,
    Continuous = 2
}
