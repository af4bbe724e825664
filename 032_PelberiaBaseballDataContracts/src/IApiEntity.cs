namespace Pelberia.Baseball.DataContracts
{
    /// <summary>
    /// A stored entity of the data contracts: its document id and its owner.
    /// </summary>
    public interface IApiEntity : IDocument
    {
        OwnerRef Owner { get; set; }
    }
}
