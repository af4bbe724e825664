/*
 * Abstract sort-key base holding an integer Id fixed at construction.
 */
using System;
namespace Pelberia.Common
{
	[Serializable]
	public abstract class KeyBase
	{
		private int id;

		public KeyBase(int id)
		{
			this.id = id;
		}

		public int Id
		{
			get
			{
				return id;
			}
		}
	}
}
