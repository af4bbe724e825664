/*
 * Represents one tag record with ids, a title, subject, predicate and object text and a domain,
 * all serialized in a fixed order and carrying the sync state it inherits. CloneTag copies every
 * member into a new tag. TranslateToRdfStandard rewrites one predicate form in place. Equality and
 * hashing are both keyed on Title and iSynergyTagID only, so any other member can differ between
 * tags that compare equal.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelberia.Client.Editor.Api.Data
{
	[Serializable]
	[DataContract(Namespace = "http://tempuri.org/")]
	public class SynergyTag : SynergySyncable, IEquatable<SynergyTag>
	{
	    /// <summary>
	    /// Strings start as empty rather than null and ids start at 0, so a freshly built tag can
	    /// be hashed unless null is assigned to Title later.
	    /// </summary>
	    private uint _iSynergyTagID = 0u;
	    private uint _iPossessionEventID = 0u;
	    private string _Title = string.Empty;
	    private string _RdfObject = string.Empty;
	    private string _RdfSubject = string.Empty;
	    private string _RdfPredicate = string.Empty;
	    private string _iDomain = string.Empty;
	    private uint _iGameID = 0u;

        #region Data Properties
        [DataMember(Order = 1)]
        [XmlElement(Order = 1)]
        public uint iSynergyTagID
        {
            get { return _iSynergyTagID; }
            set { _iSynergyTagID = value; }
        }
        [DataMember(Order = 2)]
        [XmlElement(Order = 2)]
        public uint iPossessionEventID
        {
            get { return _iPossessionEventID; }
            set { _iPossessionEventID = value; }
        }
        [DataMember(Order = 3)]
        [XmlElement(Order = 3)]
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        [DataMember(Order = 4)]
        [XmlElement(Order = 4)]
        public string RdfObject
        {
            get { return _RdfObject; }
            set { _RdfObject = value; }
        }

        [DataMember(Order = 5)]
        [XmlElement(Order = 5)]
        public string RdfSubject
        {
            get { return _RdfSubject; }
            set { _RdfSubject = value; }
        }

        [DataMember(Order = 6)]
        [XmlElement(Order = 6)]
        public string RdfPredicate
        {
            get { return _RdfPredicate; }
            set { _RdfPredicate = value; }
        }

        [DataMember(Order = 7)]
        [XmlElement(Order = 7)]
        public string iDomain
        {
            get { return _iDomain; }
            set { _iDomain = value; }
        }

        [DataMember(Order = 8)]
        [XmlElement(Order = 8)]
        public uint iGameID
        {
            get { return _iGameID; }
            set { _iGameID = value; }
        }
        #endregion
        
        #region IClonable

	    public SynergyTag CloneTag()
	    {
	        // SyncState is assigned on a new tag whose state is still 0, so the Added guard in the
	        // base setter never blocks the copy. Strings are shared by reference, which is
	        // harmless because strings are immutable.
	        SynergyTag newTag = new SynergyTag
	        {
	            Title = this.Title,
	            iPossessionEventID = this.iPossessionEventID,
	            iSynergyTagID = this.iSynergyTagID,
	            RdfObject = this.RdfObject,
	            RdfPredicate = this.RdfPredicate,
	            RdfSubject = this.RdfSubject,
	            iDomain = this.iDomain,
	            iGameID = this.iGameID,
	            SyncState = this.SyncState
	        };
	        
	        return newTag;
	    }

	    #endregion
        
	    public void TranslateToRdfStandard()
	    {
	        // The match is exact and case-sensitive: "hasLabel" becomes "label" and the domain is
	        // replaced. Any other predicate, including "HasLabel", leaves the tag unchanged, and a
	        // second call does nothing.
	        if (RdfPredicate == "hasLabel")
	        {
	            RdfPredicate = "label";
	            iDomain = "http://www.w3.org/TR/rdf-schema/";
	        }
	    }
	    /// <summary>
	    /// Returns Title as stored, so a tag with a null Title yields null here.
	    /// </summary>
	    public override string ToString()
	    {
	        return Title;
	    }

        /// <summary>
        /// Uses the same two members as Equals, so equal tags hash alike. Title must be non-null or
        /// this call throws.
        /// </summary>
        public override int GetHashCode()
        {
            return Title.GetHashCode() ^ iSynergyTagID.GetHashCode();
        }

        public bool Equals(SynergyTag other)
        {
            if (other == null) return false;

            // Two tags with the same Title and ID are equal even when their RDF fields, game or
            // sync state differ.
            if (other.Title == this.Title && other.iSynergyTagID == this.iSynergyTagID)
                return true;
            else
                return false;
        }
	}
}
