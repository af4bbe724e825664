/*
 * Collects filter model registrations for defense half court tag view models and writes them into
 * the app's LightInject container in one pass. Callers chain AddViewModel calls, and each call
 * adds an entry that pairs a filter type with its generic tag view model, a facets service factory
 * and a TagViewType. They then call Register once. Register first publishes a mapper from filter
 * type to TagViewType, then registers the view model types as an ordered set under the requested
 * interface, and finally registers each entry's filter and facets factory under a key derived from
 * the filter type.
 */
using Pelberia;
using System;
using System.Linq;
using System.Collections.Generic;
using TelvaRia.Core.Services;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.DefenseHalfCourt;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Extensions;
using LightInject;


namespace TelvaRia.App.Utilities
{
    public class DefenseHalfCourtTagsRegistrationBuilder
    {
        private readonly AppContainer _appContainer;
        /// <summary>
        /// Kept in insertion order, and that order becomes the order of the view model registration
        /// in Register.
        /// </summary>
        private readonly List<DefenseHalfCourtTagRegistrationEntry> _registrationTypes = new();

        public DefenseHalfCourtTagsRegistrationBuilder(AppContainer appContainer)
        {
            _appContainer = appContainer;
        }

        /// <summary>
        /// Call this only after every AddViewModel call, because entries added later are not part
        /// of this pass. The lifetime factory passed to RegisterOrdered returns null, unlike the
        /// PerContainerLifetime used for the mapper.
        /// </summary>
        public void Register<TViewModel>() where TViewModel : ITagsViewModel<IDataFilter>
        {
            RegisterMappingSet();

            var viewModelTypes = _registrationTypes
                .Where(p => p.ViewModelType != null)
                .Select(p => p.ViewModelType!).ToArray();
            _appContainer.Container.RegisterOrdered(
                typeof(TViewModel),
                viewModelTypes,
                _ => null);

            _registrationTypes.DoNow(entry =>
            {
                entry.Register(_appContainer.Container);

            });
        }

        public DefenseHalfCourtTagsRegistrationBuilder AddViewModel<TFilterModel>(
            TagViewType tagViewType,
            Func<IFilterFacetsService> facetsServiceFactory) where TFilterModel: IDataFilter, ICloneableFilter<TFilterModel>, new()
        {
            var entry = new DefenseHalfCourtTagRegistrationEntry(
                typeof(TFilterModel),
                typeof(DefenseHalfCourtTagViewModel<TFilterModel>),
                facetsServiceFactory,
                tagViewType);

            _registrationTypes.Add(entry);
            return this;
        }



        /// <summary>
        /// Adding the same filter type twice makes ToDictionary throw an ArgumentException here,
        /// before the view models or any entry are registered.
        /// </summary>
        private void RegisterMappingSet()
        {
            var mappingSet = _registrationTypes
                .Where(rt => rt.ModelType != null)
                .ToDictionary(
                    rt => rt.ModelType!,
                    rt => rt.TagViewType);

            var filterTagViewTypeMapper = new DefenseHalfCourtFilterTagViewTypeMapper(mappingSet);

            // One mapper instance is built up front and returned by the factory on every resolve,
            // so all consumers see the same mapping.
            _appContainer.Container.Register<IDefenseHalfCourtFilterTagViewTypeMapper>(
                _ => filterTagViewTypeMapper, new PerContainerLifetime());
        }

        private class DefenseHalfCourtTagRegistrationEntry
        {
            public DefenseHalfCourtTagRegistrationEntry(
                Type modelType,
                Type viewModelType,
                Func<IFilterFacetsService>? facetsServiceFactory,
                TagViewType tagViewType)
            {
                ModelKey = modelType.GetFilterRegistrationKey();
                ModelType = modelType;
                ViewModelType = viewModelType;
                FacetsServiceFactory = facetsServiceFactory;
                TagViewType = tagViewType;
            }

            public string ModelKey { get; }
            public Type ModelType { get; }
            public Type ViewModelType { get; }
            public Func<IFilterFacetsService>? FacetsServiceFactory { get; }
            public TagViewType TagViewType { get; }

            /// <summary>
            /// Both registrations share ModelKey, so a filter type and its facets service are
            /// resolved under the same service name. The facets factory delegate is invoked at
            /// resolve time, not during registration.
            /// </summary>
            public void Register(ServiceContainer container)
            {
                container.Register(typeof(IDataFilter), ModelType, ModelKey);
                container.Register(_ => FacetsServiceFactory!(),ModelKey);
            }
        }
    }
}
