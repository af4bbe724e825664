using ReactiveUI;

namespace Pelberia.Common
{
    /// <summary>
    /// Allows to pass any argument for view model constructed with ViewModelLocator.GetInstance, GetViewModel
    /// </summary>
    public interface IRoutableViewModelWithParameter : IRoutableViewModel
    {
        /// <summary>
        /// Settable, so the value can be assigned after construction.
        /// </summary>
        object Parameter { get; set; }
    }
}
