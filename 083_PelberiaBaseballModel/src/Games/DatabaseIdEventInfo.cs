/*
 * Identifies an event record by database id, together with its event number, the id of its related
 * event and its type. Equality and hashing use Id alone, so two instances that differ only in
 * EventNum, EventId or EventType compare equal and collide in a set.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class DatabaseIdEventInfo : IEquatable<DatabaseIdEventInfo>
    {
        /// <summary>
        /// Takes only an id string, leaving EventNum at 0 and EventId at its default; a null or
        /// whitespace id throws.
        /// </summary>
        public DatabaseIdEventInfo(String id, DatabaseEventType eventType) {
            if (String.IsNullOrWhiteSpace(id))
                throw new ArgumentNullException(nameof(id));
            Id = (EntityId)id;
            EventType = eventType;
        }
        /// <summary>
        /// Every other constructor ends up here, so both ids must be non-empty.
        /// </summary>
        private DatabaseIdEventInfo(EntityId id, Int32 eventNum, EntityId eventId, DatabaseEventType eventType) {
            if (id.IsEmpty)
                throw new ArgumentNullException(nameof(id));
            if (eventId.IsEmpty)
                throw new ArgumentNullException(nameof(eventId));
            Id = id;
            EventNum = eventNum;
            EventId = eventId;
            EventType = eventType;
        }
        /// <summary>
        /// Copies Id and EventNum from the source event.
        /// </summary>
        public DatabaseIdEventInfo(IDatabaseIdEvent source, EntityId eventId, DatabaseEventType eventType) : this(source.Id, source.EventNum, eventId, eventType) {}
        public DatabaseIdEventInfo(
            String id, UInt32 iid,
            Int32 eventNum,
            String eventId, UInt32 eventIid,
            DatabaseEventType eventType) : this(new EntityId(id, iid), eventNum, new EntityId(eventId, eventIid), eventType) {}
        public EntityId Id { get; }
        public Int32 EventNum { get; }
        public EntityId EventId { get; }
        public DatabaseEventType EventType { get; }
        public override Boolean Equals(object obj) {
            return Equals(obj as DatabaseIdEventInfo);
        }
        public Boolean Equals(DatabaseIdEventInfo other) {
            return other != null && Id == other.Id;
        }
        public override Int32 GetHashCode() {
            return Id.GetHashCode();
        }
        public override String ToString() {
            return $"{Id.Id} / {EventNum} / {EventType}";
        }
    }
}
