/*
 * Init supplies a delegate from a Type to a view model; Create takes a Type and returns a view
 * model.
 */
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels;

public interface IViewModelFactory
{
	void Init(Func<Type, IViewModel> factoryDelegate);
	IViewModel Create(Type vm);
}
