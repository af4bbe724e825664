/*
 * Gives the partial class PlayDescriptors a public parameterless constructor that does nothing.
 */
namespace TelvaRia.Data.DataSources
{
    public partial class PlayDescriptors
    {
        public PlayDescriptors()
        {
        }
    }
}
