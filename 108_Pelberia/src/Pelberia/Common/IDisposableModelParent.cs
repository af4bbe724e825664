/*
 * Declares a way to hand a model-related disposable to a parent object.
 */
using System;

namespace Pelberia.Common
{
	public interface IDisposableModelParent
	{
		void AddModelDisposable(IDisposable disposable);
	}
}
