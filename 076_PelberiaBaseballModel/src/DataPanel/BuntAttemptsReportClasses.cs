/*
 * Defines the three value groups that make up a bunt attempts report row: one overall layout, one
 * sacrifice layout and one hit layout. Each class exposes its values as get-only properties and
 * lists them through a private iterator. Both GetEnumerator methods restart that iterator on every
 * call, so a group can be enumerated repeatedly and flattened with Concat.
 */
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.DataPanel
{
    /// <summary>
    /// Holds four values, one fewer than the other two groups. Adding or reordering a yield here
    /// moves every later position in the row's flattened sequence.
    /// </summary>
    public class BuntAttemptsReportOverallClass : IEnumerable<DataReportValue>
    {
        public IEnumerator<DataReportValue> GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        private IEnumerable<DataReportValue> Values
        {
            get
            {
                yield return ShowingBunt;
                yield return Offer;
                yield return Result;
                yield return BIP;
            }
        }

        public DataReportValue ShowingBunt { get; } = new();
        public DataReportValue Offer { get; } = new();
        public DataReportValue Result { get; } = new();
        public DataReportValue BIP { get; } = new();
    }

    /// <summary>
    /// Has the same shape as the hit group except for the fourth value, which is Success where the
    /// hit group has Hit. The row holds four instances of this class.
    /// </summary>
    public class BuntAttemptsReportSacrificeClass : IEnumerable<DataReportValue>
    {
        public IEnumerator<DataReportValue> GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        private IEnumerable<DataReportValue> Values
        {
            get
            {
                yield return ShowingBunt;
                yield return Attempt;
                yield return BIP;
                yield return Success;
                yield return Other;
            }
        }

        public DataReportValue ShowingBunt { get; } = new();
        public DataReportValue Attempt { get; } = new();
        public DataReportValue BIP { get; } = new();
        public DataReportValue Success { get; } = new();
        public DataReportValue Other { get; } = new();
    }

    /// <summary>
    /// The row also holds four instances of this class, and AllValues lists all of them after the
    /// four sacrifice groups.
    /// </summary>
    public class BuntAttemptsReportHitClass : IEnumerable<DataReportValue>
    {
        public IEnumerator<DataReportValue> GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        private IEnumerable<DataReportValue> Values
        {
            get
            {
                yield return ShowingBunt;
                yield return Attempt;
                yield return BIP;
                yield return Hit;
                yield return Other;
            }
        }

        public DataReportValue ShowingBunt { get; } = new();
        public DataReportValue Attempt { get; } = new();
        public DataReportValue BIP { get; } = new();
        public DataReportValue Hit { get; } = new();
        public DataReportValue Other { get; } = new();
    }
}
