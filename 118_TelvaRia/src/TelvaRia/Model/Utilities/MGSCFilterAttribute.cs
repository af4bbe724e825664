/*
 * Marker attribute derived from ComponentAttribute, carrying no data.
 */
namespace TelvaRia.Model.Utilities
{
    public class MGSCFilterAttribute : ComponentAttribute
    {
        public MGSCFilterAttribute()
        {
        }
    }
}
