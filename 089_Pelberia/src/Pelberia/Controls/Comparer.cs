/*
 * Orders objects by one named property: Compare reads that property from both objects and passes
 * the two values to a shared ValueComparer.
 */
using System.Numerics;
using Pelberia.Client;

namespace Pelberia.Controls
{
	public class Comparer : IComparer, System.Collections.Generic.IComparer<object>, System.Collections.IComparer
	{
		public string PropertyName { get; private set; }
		
		private readonly ValueComparer _comparer;
		
		/// <summary>
		/// Reads and writes the wrapped comparer's flag, so changing it reverses later Compare
		/// calls in place.
		/// </summary>
		public bool Ascending
		{
			get
			{
				return _comparer.Ascending;
			}
			set
			{
				_comparer.Ascending = value;
			}
		}

		public Comparer(string propertyName, bool ascending)
		{
			_comparer = new ValueComparer(ascending);
			PropertyName = propertyName;
		}


		public int Compare(object x, object y)
		{
			object propertyx = x.GetPropertyValue(PropertyName, false);
			object propertyy = y.GetPropertyValue(PropertyName, false);
			
			return _comparer.Compare(propertyx, propertyy);
		}
	}
}
