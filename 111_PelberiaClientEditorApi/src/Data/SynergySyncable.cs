/*
 * Tracks a record's sync state as an int that is serialized first, with one guard in the setter:
 * once a record is marked Added (1), a later Updated (2) or UpdatedDescendant (4) write is
 * dropped, so new records stay Added.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelberia.Client.Editor.Api.Data
{
    public enum SynergySyncState
    {
        Read,
        Added,
        Updated,
        Deleted,
        UpdatedDescendant
    }
	[Serializable]
	[DataContract(Namespace = "http://tempuri.org/")]
	public class SynergySyncable
	{
	    private int _synergySyncState = 0; //0-Read - 1-Add - 2-Updated - 3-Deleted - 4-UpdatedDescendant
        [DataMember(Order = 1)]
        [XmlElement(Order = 1)]
        public int SyncState
        {
            get { return _synergySyncState; }
            set
            {
                // Example: the state is 1 and 2 is assigned, so it stays 1; assigning 3 from 1
                // does go through and gives 3.
                if (_synergySyncState == 1 && (value == 2 || value == 4))
                {
                    return;
                }
                    _synergySyncState = value;
            }
        }
        
	    /// <summary>
	    /// Writes through the guarded setter, so a clone already at 1 keeps 1 when this object is
	    /// at 2; the clone is returned as the same instance.
	    /// </summary>
	    public T Copy<T>(T clone) where T : SynergySyncable
	    {
	        clone.SyncState = SyncState;
            return clone;
        }
	}
}
