/*
 * Contract for a document identified by both an unsigned Iid and a string Id.
 */
using Pelberia.Baseball.DataContracts;

namespace Pelberia.Baseball.DataContracts
{
  public interface IDocument
  {
    uint Iid { get; set; }
    string Id { get; set; }
  }
}
