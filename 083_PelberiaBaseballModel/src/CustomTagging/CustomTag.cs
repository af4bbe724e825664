namespace Pelberia.Baseball.Model.CustomTagging
{
    /// <summary>
    /// A user-defined tag put on a pitch event.
    /// </summary>
    public sealed class CustomTag
    {
        public string Name { get; set; }
    }
}
