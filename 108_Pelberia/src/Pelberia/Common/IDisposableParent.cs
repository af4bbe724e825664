/*
 * Declares a way to hand a child's disposable to a parent object.
 */
using System;

namespace Pelberia.Common
{
	public interface IDisposableParent
	{
		void AddChildDisposable(IDisposable disposable);
	}
}
