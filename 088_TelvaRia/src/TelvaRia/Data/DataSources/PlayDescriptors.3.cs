namespace TelvaRia.Data.DataSources
{
    /// <summary>
    /// Declares no members beyond an explicit parameterless constructor.
    /// </summary>
    public class PlayDescriptors
    {
        public PlayDescriptors()
        {
        }
    }
}
