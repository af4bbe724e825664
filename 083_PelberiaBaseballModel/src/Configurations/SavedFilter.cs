namespace Pelberia.Baseball.Model.Configurations
{
    /// <summary>
    /// A data filter the user saved under a name for one of the filter contexts.
    /// </summary>
    public class SavedFilter
    {
        public string Name { get; set; }

        public SavedFilterContext Context { get; set; }
    }
}
