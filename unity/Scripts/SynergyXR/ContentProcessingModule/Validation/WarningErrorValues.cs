namespace SynergyXR.ContentProcessingModule.Validation
{
    /// <summary>The two limits of a measured value: from Warning on it is worth a warning, from Error on an error; null is no limit.</summary>
    public class WarningErrorValues<T>
    {
        public T Warning;
        public T Error;

        public WarningErrorValues()
        {
        }

        public WarningErrorValues(T warning, T error)
        {
            Warning = warning;
            Error = error;
        }
    }
}
