/*
 * Describes where to insert an item: before or after an index, or at the very start or end. It
 * turns that into a list index, and the end case needs the item count.
 */
using System;

namespace Pelberia.Editor.Model
{
	public struct InsertPosition
	{
		public int Position { get; }
		public InsertType Type { get; private set; }

		public int EffectivePosition
		{
			get
			{
				// The end of the list depends on the item count, so this case can only be resolved
				// by GetEffectivePosition.
				if (Type == InsertType.AfterAll)
				{
					throw new NotSupportedException("EffectivePosition is not supported for AfterAll.");
				}
				if (Type == InsertType.BeforeAll)
				{
					return 0;
				}
				// Before(3) gives 3 and After(3) gives 4. Negative results are clamped, so
				// After(-2) gives 0.
				return Math.Max(0, Type == InsertType.BeforeItem ? Position : Position + 1);
			}
		}

		private InsertPosition(InsertType type, int position)
		{
			this.Type = type;
			this.Position = position;
		}

		/// <summary>
		/// AfterAll gives itemsCount, for example 5 for five items, and a negative count gives 0.
		/// </summary>
		public int GetEffectivePosition(int itemsCount)
		{
			return Type switch
			{
				InsertType.AfterAll => Math.Max(0, itemsCount),
				InsertType.BeforeAll => 0,
				_ => EffectivePosition,
			};
		}

		public static InsertPosition Before(int position)
		{
			return new InsertPosition(InsertType.BeforeItem, position);
		}

		public static InsertPosition After(int position)
		{
			return new InsertPosition(InsertType.AfterItem, position);
		}

		/// <summary>
		/// Type can be set here because the initializer runs inside the struct; Position keeps its
		/// default of 0.
		/// </summary>
		public static InsertPosition BeforeAll { get; } = new InsertPosition
		{
			Type = InsertType.BeforeAll
		};

		public static InsertPosition AfterAll { get; } = new InsertPosition
		{
			Type = InsertType.AfterAll
		};
	}
}
