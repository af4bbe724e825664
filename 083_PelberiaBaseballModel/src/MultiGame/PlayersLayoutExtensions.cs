/*
 * Converts between PlayersLayout values and zero-based indices 0 to 4, in the order One, Two,
 * OnePlusTwo, OnePlusThree, TwoByTwo.
 */
namespace Pelberia.Baseball.Model.MultiGame
{
    public static class PlayersLayoutExtensions
    {
        public static int GetPlayersLayoutIndex(this PlayersLayout playersLayout)
        {
            switch (playersLayout)
            {
                case PlayersLayout.One: return 0;
                case PlayersLayout.Two: return 1;
                case PlayersLayout.OnePlusTwo: return 2;
                case PlayersLayout.OnePlusThree: return 3;
                case PlayersLayout.TwoByTwo: return 4;
            }

            // Any other value, including None, maps to -1, so None round-trips through -1.
            return -1;
        }

        public static PlayersLayout GetIndexToPlayersLayout(int index)
        {
            switch (index)
            {
                case -1: return PlayersLayout.None;
                case 0: return PlayersLayout.One;
                case 1: return PlayersLayout.Two;
                case 2: return PlayersLayout.OnePlusTwo;
                case 3: return PlayersLayout.OnePlusThree;
                case 4: return PlayersLayout.TwoByTwo;
            }

            // An index outside -1 to 4, for example 7, also gives None.
            return PlayersLayout.None;
        }
    }
}
