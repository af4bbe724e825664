/*
 * Base view models for ReactiveUI routing, with and without a model, that add a settable host
 * screen, an arbitrary navigation parameter and an empty URL path segment that subclasses may
 * override.
 */
using ReactiveUI;

namespace Pelberia.Common.ViewModels
{
	public abstract class RoutableViewModelBase : ViewModelBase, IRoutableViewModelWithParameter
	{
		public ReactiveUI.IScreen HostScreen { get; set; }
		public virtual string UrlPathSegment => string.Empty;
		public object Parameter { get; set; }
	}

	public abstract class RoutableViewModelBase<TModel> : ViewModelBase<TModel>, IRoutableViewModelWithParameter
	{
		protected RoutableViewModelBase()
		{
		}

		protected RoutableViewModelBase(TModel model) : base(model)
		{
		}

		public ReactiveUI.IScreen HostScreen { get; set; }
		public virtual string UrlPathSegment => string.Empty;
		public object Parameter { get; set; }
	}
}
