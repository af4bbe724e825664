/*
 * Two string constants, one for multi-game and one for multi-practice.
 */
namespace Pelberia.Baseball.Core;

public static class Constants {
   public const string MultiGame = "multi-game";
   public const string MultiPractice = "multi-practice";
}
