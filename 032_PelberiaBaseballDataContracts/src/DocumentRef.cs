/*
 * Base reference to a document: a string Id plus a numeric Iid, which ToString renders as "id:
 * abc, iid: 7".
 */
namespace Pelberia.Baseball.DataContracts
{
    public class DocumentRef
    {
        public DocumentRef()
        {
        }

        public DocumentRef(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public uint Iid { get; set; }

        public override string ToString()
        {
            return string.Format("id: {0}, iid: {1}", Id, Iid);
        }
    }
}
