/*
 * Builds view registrations for a family of view models sharing the interface TIViewModel. Each
 * AddViewFor call records a view model type, its view type and the IViewFor<TViewModel> interface,
 * optionally with a facets service type and a filter key, and returns the builder for chaining.
 * RegisterViews then registers the view model types as an ordered set under TIViewModel with one
 * instance per container. For each entry it also registers the view itself, the view under its
 * IViewFor interface and, where present, the facets service as a named IFilterFacetsService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LightInject;
using ReactiveUI;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Extensions;
using Pelberia.Common;

namespace TelvaRia.App.Utilities
{
    public class OrderedRegistrationBuilder<TIViewModel>
    {
        private readonly AppContainer _appContainer;
        /// <summary>
        /// The insertion order of AddViewFor calls is the order handed to RegisterOrdered.
        /// </summary>
        private readonly List<RegistrationEntry> _registrationTypes = new();

        public OrderedRegistrationBuilder(AppContainer appContainer)
        {
            _appContainer = appContainer;
        }

        public void RegisterViews()
        {
            _appContainer.Container.RegisterOrdered(typeof(TIViewModel),
                _registrationTypes.Select(p => p.ViewModelType)
                    .ToArray(), _ => new PerContainerLifetime());

            foreach (var entry in _registrationTypes)
            {
                _appContainer.Container.Register(entry.ViewType);
                _appContainer.Container.Register(entry.ViewForType, entry.ViewType);
                // Only entries added through the four-type-argument AddViewFor carry both values;
                // the two-type-argument overload leaves them null and skips this step.
                if (entry.FacetsServiceType != null && entry.ModelKey != null)
                {
                    _appContainer.Container.Register(typeof(IFilterFacetsService), entry.FacetsServiceType,
                        entry.ModelKey);
                }
            }
        }


        public OrderedRegistrationBuilder<TIViewModel> AddViewFor<TViewModel, TView>()
            where TViewModel : ViewModelBase, TIViewModel
            where TView : class, IViewFor<TViewModel>, new()
        {
            var entry = new RegistrationEntry(typeof(TViewModel), typeof(TView), typeof(IViewFor<TViewModel>));
            _registrationTypes.Add(entry);
            return this;
        }

        public OrderedRegistrationBuilder<TIViewModel> AddViewFor<TViewModel, TView, TFacetsService, TFilterModel>()
            where TViewModel : ViewModelBase, TIViewModel
            where TView : class, IViewFor<TViewModel>, new()
            where TFacetsService : IFilterFacetsService
            where TFilterModel : IDataFilter
        {
            // The key comes from the same GetFilterRegistrationKey extension that
            // DefenseHalfCourtTagsRegistrationBuilder uses, so a facets service registered here is
            // named after its filter type in the same way.
            var key = typeof(TFilterModel).GetFilterRegistrationKey();
            var entry = new RegistrationEntry(typeof(TViewModel), typeof(TView), typeof(IViewFor<TViewModel>),
                typeof(TFacetsService), key);
            _registrationTypes.Add(entry);
            return this;
        }

        private class RegistrationEntry
        {
            public RegistrationEntry(Type viewModelType,
                Type viewType,
                Type viewForType) : this(viewModelType, viewType, viewForType, null, null)
            {
            }

            public RegistrationEntry(Type viewModelType,
                Type viewType,
                Type viewForType,
                Type? facetsServiceType,
                string? modelKey)
            {
                ViewModelType = viewModelType;
                ViewType = viewType;
                ViewForType = viewForType;
                FacetsServiceType = facetsServiceType;
                ModelKey = modelKey;
            }

            public Type ViewModelType { get; }
            public Type ViewType { get; }
            public Type ViewForType { get; }
            public Type? FacetsServiceType { get; }
            public string? ModelKey { get; }
        }
    }
}
