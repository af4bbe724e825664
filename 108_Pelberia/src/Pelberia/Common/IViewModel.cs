/*
 * Lets a view model receive its model untyped or through a typed property.
 */
namespace Pelberia.Common
{
	public interface IViewModel
	{
		void SetModel(object model);
	}

	public interface IViewModel<TModel> : IViewModel
	{
		TModel Model { get; set; }
	}
}
