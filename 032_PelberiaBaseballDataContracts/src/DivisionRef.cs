namespace Pelberia.Baseball.DataContracts
{
    /// <summary>
    /// Adds Name and NameAbbrev strings to DocumentRef's inherited Id and Iid.
    /// </summary>
    public class DivisionRef : DocumentRef
    {
        public string Name { get; set; }
        public string NameAbbrev { get; set; }
    }
}
