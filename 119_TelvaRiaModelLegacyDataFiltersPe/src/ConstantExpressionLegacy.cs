/*
 * Expression tree leaves: the generic class wraps one filter entity value, and the non-generic
 * base lets code handle any such leaf.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public abstract class ConstantExpressionLegacy : ReportExpressionLegacy
    {
        protected ConstantExpressionLegacy() { }
    }

    public class ConstantExpressionLegacy<T> : ConstantExpressionLegacy where T : IFilterEntity
    {
        public T Value { get; set; }

        public ConstantExpressionLegacy(T value)
        {
            Value = value;
        }
    }
}
