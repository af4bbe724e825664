namespace Pelberia.Baseball.DataContracts
{
    /// <summary>
    /// Adds a Name to the Id and Iid inherited from DocumentRef.
    /// </summary>
    public class CompetitionRef : DocumentRef
    {
        public string Name { get; set; }
    }
}
