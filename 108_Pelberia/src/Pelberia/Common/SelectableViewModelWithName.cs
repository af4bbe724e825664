/*
 * Extends the selectable view model with a name that is set once by either constructor; the second
 * constructor also passes the initial selection state on to the base.
 */
using System;
using Pelberia.Common.ViewModels;

namespace Pelberia.Common
{
    public class SelectableViewModelWithName<TModel> : SelectableViewModel<TModel>
    {
        public String Name
        {
            get;
        }

        public SelectableViewModelWithName(TModel model, String name) : base(model)
        {
            Name = name;
        }

        public SelectableViewModelWithName(TModel model, String name, Boolean isSelected) : base(model, isSelected)
        {
            Name = name;
        }
    }
}
