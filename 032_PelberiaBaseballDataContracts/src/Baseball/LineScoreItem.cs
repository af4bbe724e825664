/*
 * An away/home integer pair, one cell of a line score.
 */
namespace Pelberia.Baseball.DataContracts.Baseball
{
    public class LineScoreItem
    {
        public int Away { get; set; }
        public int Home { get; set; }

    }
}
