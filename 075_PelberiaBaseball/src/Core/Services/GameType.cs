/*
 * The four kinds of game the services distinguish, numbered 0 to 3.
 */
namespace Pelberia.Baseball.Core.Services;

public enum GameType {
   MultiGame = 0,
   MultiPractice = 1,
   SingleGame = 2,
   PracticeGame = 3
}
