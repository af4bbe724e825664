/*
 * Groups six throw values and enumerates them in a fixed order: AllThrows first, then ToFirstBase,
 * ToSecondBase, ToThirdBase, ToHome and ToCutoff. A fresh iterator serves both the generic and
 * non-generic GetEnumerator, so either enumeration sees the same sequence. That lets the group be
 * concatenated as a unit into a row's values.
 */
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class ThrowingReportClass : IEnumerable<DataReportValue>
    {
        #region Properties

        public DataReportValue AllThrows { get; } = new DataReportValue();
        public DataReportValue ToFirstBase { get; } = new DataReportValue();
        public DataReportValue ToSecondBase { get; } = new DataReportValue();
        public DataReportValue ToThirdBase { get; } = new DataReportValue();
        public DataReportValue ToHome { get; } = new DataReportValue();
        public DataReportValue ToCutoff { get; } = new DataReportValue();

        #endregion Properties

        public IEnumerator<DataReportValue> GetEnumerator() => Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => Values.GetEnumerator();

        IEnumerable<DataReportValue> Values
        {
            get
            {
                yield return AllThrows;
                yield return ToFirstBase;
                yield return ToSecondBase;
                yield return ToThirdBase;
                yield return ToHome;
                yield return ToCutoff;
            }
        }
    }

}
