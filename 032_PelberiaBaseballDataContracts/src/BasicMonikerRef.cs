/*
 * Adds a Name to the Id and Iid inherited from DocumentRef.
 */
namespace Pelberia.Baseball.DataContracts
{
    public class BasicMonikerRef : DocumentRef
    {
        public string Name { get; set; }
    }
}
