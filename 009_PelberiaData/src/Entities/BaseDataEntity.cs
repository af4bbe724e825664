/*
 * Gives data entities identity by Id: two instances are equal only when their runtime types match
 * exactly and their Id strings are equal.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Pelberia.Data.Entities
{
    public abstract class BaseDataEntity : IDataEntity
    {
		public abstract string Id { get; }

        public abstract string GetDescriptor();

		#region Equals
		public override int GetHashCode()
		{
			// Null Ids hash to 0, and two same-type entities with null Ids also compare equal.
			return Id == null ? 0 : Id.GetHashCode();
		}

		protected bool Equals(
			BaseDataEntity other)
		{
			return Id == other.Id;
		}

		public override bool Equals(
			object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((BaseDataEntity)obj);
		}
		#endregion
	}
}
