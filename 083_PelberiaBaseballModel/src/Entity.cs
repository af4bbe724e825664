/*
 * Base for reactive model objects whose identity is their EntityId. Two entities are equal when
 * they are the same instance or share a non-empty Id, and the hash code follows the Id.
 */
using System;
using ReactiveUI.SourceGenerators;
using ReactiveUI;

namespace Pelberia.Baseball.Model {
    public abstract partial class Entity : ReactiveObject, IEquatable<Entity> {
        protected Entity() {
            Id = EntityId.Empty;
        }

        protected Entity( EntityId id ) {
            Id = id;
        }

        [Reactive]
        public partial EntityId Id { get; set; }

        public virtual Boolean Equals( Entity other ) {
            if ( ReferenceEquals( other, null ) ) {
                return false;
            }

            if ( ReferenceEquals( this, other ) ) {
                return true;
            }

            // An empty Id matches only the same instance, so two distinct entities without an Id
            // never compare equal.
            if ( Id.IsEmpty ) {
                return false;
            }

            return Id == other.Id;
        }

        public override Boolean Equals( Object obj ) {
            return Equals( obj as Entity );
        }

        public override Int32 GetHashCode() {
            if ( Id == EntityId.Empty ) {
                return 0;
            }

            return Id.GetHashCode();
        }
    }
}
