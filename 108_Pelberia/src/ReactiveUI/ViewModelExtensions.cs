using ReactiveUI;

namespace ReactiveUI
{
    /// <summary>
    /// ViewModelExtensions provides several methods needed for ViewModels.
    /// </summary>
    public static class ViewModelExtensions
    {
        /// <summary>
        /// Raises notifications for each property name in the given set.
        /// </summary>
        /// <param name="model">The model on which to raise notifications.</param>
        /// <param name="values">The list of of properties to get notifications on.</param>
        public static void RaisePropertiesChanged(this Pelberia.Common.ViewModelBase model, params string[] values)
        {
            // Raises one notification per name, in the given order. An empty array raises none,
            // and a name listed twice is raised twice.
            foreach (var v in values)
            {
                IReactiveObjectExtensions.RaisePropertyChanged(model, v);
            }
        }
    }
}
