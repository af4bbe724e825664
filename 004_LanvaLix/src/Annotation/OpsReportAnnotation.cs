/*
 * Operations annotation adding an optional visibility flag, a notes array and a property name.
 */
namespace LanvaLix.Annotation
{
    public class OpsReportAnnotation : OperationsAnnotation
    {
        public bool? Visible { get; set; }

        public string[] Notes { get; set; }

        public string PropertyName { get; set; }
    }
}
