/*
 * Specializes the generic play-by-play to string content for softball.
 */
namespace LanvaLix.Sport
{
  public class SoftballPlayByPlay : PlayByPlay<string>
  {
  }
}
