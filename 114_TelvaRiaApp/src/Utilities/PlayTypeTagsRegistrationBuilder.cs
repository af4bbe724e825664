/*
 * Collects play-type tag registrations through chained Add* calls, then writes them all into the
 * app's LightInject container in a single Register call. Each entry is keyed by its filter model's
 * registration key. Register first stores a single mapper from filter model type to tag view type.
 * Next it registers the view model types, in the order they were added, as an ordered set under
 * the given tags view model type. Finally each entry adds its IDataFilter implementation and its
 * IFilterFacetsService under that key. Every Add* call must come before Register, because Register
 * reads the list as it stands at that moment.
 */
using Pelberia;
using LightInject;
using TelvaRia.Core.Services;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.PlayTypes;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Data.Services.Facets.PlayTypes;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.Extensions;

namespace TelvaRia.App.Utilities
{
    public class PlayTypeTagsRegistrationBuilder
    {
        /// <summary>
        /// A single registration holds a filter model key, and may also hold a model type, a view
        /// model type and a tag view type. It always has either a facets service type or a facets
        /// service factory.
        /// </summary>
        private class PlayTypeTagRegistrationEntry
        {
            public PlayTypeTagRegistrationEntry(Type modelType, 
                Type viewModelType, 
                Func<IServiceFactory, object> filterFacetsServiceFactory,
                TagViewType tagViewType)
                :
                this(modelType, viewModelType, tagViewType)
            {
                FilterFacetsServiceFactory = filterFacetsServiceFactory;
            }

            public PlayTypeTagRegistrationEntry(Type modelType,
                Type viewModelType,
                Type facetsServiceType,
                    TagViewType tagViewType)
                :
                this(modelType, viewModelType, tagViewType)
            {
                FacetsServiceType = facetsServiceType;
            }

            /// <summary>
            /// Entries built here have no model type and no view model type. They therefore add
            /// only a facets service, and they are left out of the mapper and of the ordered view
            /// model list.
            /// </summary>
            public PlayTypeTagRegistrationEntry(Type modelType,
                Func<IServiceFactory, object> filterFacetsServiceFactory)
            {
                ModelKey = modelType.GetFilterRegistrationKey();
                FilterFacetsServiceFactory = filterFacetsServiceFactory;
            }

            /// <summary>
            /// Shared by the two view-model constructors; each of them then sets either the facets
            /// type or the factory.
            /// </summary>
            private PlayTypeTagRegistrationEntry(Type modelType, Type viewModelType, TagViewType tagViewType)
            {
                ModelKey = modelType.GetFilterRegistrationKey();
                ModelType = modelType;
                ViewModelType = viewModelType;
                TagViewType = tagViewType;
            }

            public string ModelKey { get; }

            public Type ModelType { get; }

            public Type ViewModelType { get; }

            public Type FacetsServiceType { get; }

            public Func<IServiceFactory, object> FilterFacetsServiceFactory { get; }

            public TagViewType TagViewType { get; }

            public void Register(ServiceContainer container)
            {
                RegisterDataFilter(container);
                RegisterFacetsService(container);
            }

            private void RegisterDataFilter(ServiceContainer container)
            {
                // Facets-only entries have no model type, so there is no filter to register for
                // them.
                if (ModelType is null)
                {
                    return;
                }

                container.Register(typeof(IDataFilter), ModelType, ModelKey);
            }

            private void RegisterFacetsService(ServiceContainer container)
            {
                // A concrete facets service type takes precedence; otherwise the factory builds
                // the service when it is resolved.
                if (FacetsServiceType is not null)
                {
                    container.Register(typeof(IFilterFacetsService), FacetsServiceType, ModelKey);
                }
                else
                {
                    container!.Register(typeof(IFilterFacetsService), FilterFacetsServiceFactory, ModelKey);
                }
            }
        }

        private readonly AppContainer _appContainer;
        private readonly List<PlayTypeTagRegistrationEntry> _registrationTypes = new();

        public PlayTypeTagsRegistrationBuilder(AppContainer appContainer)
        {
            _appContainer = appContainer;
        }

        /// <summary>
        /// The constraint means the ordered list is registered under a tags view model over
        /// IDataFilter.
        /// </summary>
        public void Register<TViewModel>()
            where TViewModel : ITagsViewModel<IDataFilter>
        {
            RegisterMapping();

            // Where and Select keep insertion order, so view models come out in the same order as
            // the AddViewModel calls.
            var types = _registrationTypes
                .Where(p => p.ViewModelType is not null)
                .Select(p => p.ViewModelType!)
                .ToArray();

            _appContainer.Container.RegisterOrdered(typeof(TViewModel), types, _ => null);

            _registrationTypes.DoNow(entry => entry.Register(_appContainer.Container));
        }

        public PlayTypeTagsRegistrationBuilder AddViewModel<TFilterModel>(
            TagViewType tagViewType, 
            FiltrationPlayType facetsPlayType)
            where TFilterModel : IDataFilter, ICloneableFilter<TFilterModel>, new()
        {
            // The factory lambda captures facetsPlayType, and the play-type facets service is only
            // resolved when that key's IFilterFacetsService is requested.
            var entry = new PlayTypeTagRegistrationEntry(typeof(TFilterModel),
                typeof(PlayTypeTagViewModel<TFilterModel>),
                factory => GetPlayTypeFacetsService(factory, facetsPlayType),
                tagViewType);
                
            _registrationTypes.Add(entry);

            return this;
        }

        public PlayTypeTagsRegistrationBuilder AddViewModel<TFilterModel, TFacetsService>(
            TagViewType tagViewType)
            where TFilterModel : IDataFilter, ICloneableFilter<TFilterModel>, new()
            where TFacetsService : PlayTypeGroupFacetsServiceBase
        {
            var entry = new PlayTypeTagRegistrationEntry(typeof(TFilterModel), 
                typeof(PlayTypeTagViewModel<TFilterModel>),
                typeof(TFacetsService),
                tagViewType);
            
            _registrationTypes.Add(entry);

            return this;
        }

        public PlayTypeTagsRegistrationBuilder AddFacetsService<TFilterModel>(
            FiltrationPlayType facetsPlayType)
            where TFilterModel : IDataFilter
        {
            // Adds a facets service without any tag view model, for a filter that needs facets but
            // is not shown as a play-type tag.
            var entry = new PlayTypeTagRegistrationEntry(typeof(TFilterModel),
                factory => GetPlayTypeFacetsService(factory, facetsPlayType));
                
            _registrationTypes.Add(entry);

            return this;
        }

        private void RegisterMapping()
        {
            // ToDictionary throws if two AddViewModel calls use the same filter model type, so
            // each filter model may be added as a view model only once.
            var map = _registrationTypes
                .Where(rt => rt.ModelType is not null)
                .ToDictionary(rt => rt.ModelType!, rt => rt.TagViewType);
            var mapper = new PlayTypesFilterTagViewTypeMapper(map);
            // The mapper is built once, ahead of time, and the same instance is returned for the
            // life of the container.
            _appContainer.Container.Register<IPlayTypesFilterTagViewTypeMapper>(_ => mapper, new PerContainerLifetime());
        }

        private IPlayTypeFacetsService GetPlayTypeFacetsService(IServiceFactory factory, FiltrationPlayType facetsPlayType)
        {
            // LightInject passes facetsPlayType as the constructor argument, so one
            // IPlayTypeFacetsService registration serves every play type.
            return factory.GetInstance<FiltrationPlayType, IPlayTypeFacetsService>(facetsPlayType);
        }
    }
}
