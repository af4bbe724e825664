/*
 * Value type pairing a string id with a numeric iid.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public struct Identifier
    {
        public string Id { get; set; }
        public uint Iid { get; set; }

        public Identifier(string id, uint iid)
        {
            Id = id;
            Iid = iid;
        }

        public bool IsEmpty 
        {
            get
            {
                // Empty only when both parts are unset: ("", 0) is empty, but ("", 5) is not.
                return string.IsNullOrEmpty(Id) && Iid == 0;
            }
        }
    }
}
