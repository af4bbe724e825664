/*
 * Marker attribute derived from ComponentAttribute, carrying no data.
 */
namespace TelvaRia.Model.Utilities
{
    public class PCLAFilterAttribute : ComponentAttribute
    {
        public PCLAFilterAttribute()
        {
        }
    }
}
