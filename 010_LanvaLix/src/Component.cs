/*
 * Builds a named tree in which Composite nodes hold child components in a list and Leaf nodes have
 * no children.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LanvaLix
{
	public abstract class Component
	{
		public string Name { get; set; }
		public abstract List<Component> GetChildren();
	}

	public class Composite : Component
	{
		public Composite() : base()
		{
			// Starting with an empty list means GetChildren returns a usable list unless Items is
			// later reassigned.
			this.Items = new List<Component>();
		}
		public List<Component> Items { get; set; }
		public override List<Component> GetChildren()
		{
			return this.Items;
		}
	}

	public class Leaf : Component
	{
		public override List<Component> GetChildren()
		{
			// Leaves have no child list, so tree walkers must check the node type first.
			throw new NotSupportedException();
		}
	}
}
