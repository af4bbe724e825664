/*
 * Keeps, in memory, the highest version seen for each model key of any type registered with a key
 * selector. Registration compiles the selector expression once per type. Lookups and updates find
 * the selector by the static type argument, turn the model into a string key, and read or raise
 * the stored version. A single version map is shared by all registered types.
 */
using Pelberia.Data.Queries;
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;

namespace Pelberia.Data.Composition
{
    public class ModelStateVersioner : IModelStateVersioner
    {
        interface IKeyRetriever
        {
            string GetKey(object model);
        }

        class KeyRetriever<TModel> : IKeyRetriever
        {
            private readonly Func<TModel, string> _lambda;
            public KeyRetriever(Func<TModel, string> lambda)
            {
                _lambda = lambda;
            }

            public string GetKey(object model)
            {
                return _lambda.Invoke((TModel)model);
            }
        }

        private ConcurrentDictionary<string, uint> _versions = new ConcurrentDictionary<string, uint>();
        private ConcurrentDictionary<Type, IKeyRetriever> _keys = new ConcurrentDictionary<Type, IKeyRetriever>();

        void IModelStateVersioner.RegisterModel<TModel>(Expression<Func<TModel, string>> propertyExpression)
        {
            // The first registration for a type wins and later ones are ignored. If two threads
            // race, TryAdd keeps only one compiled selector.
            if (!_keys.ContainsKey(typeof(TModel)))
            {
                var lambda = propertyExpression.Compile();

                _keys.TryAdd(typeof(TModel), new KeyRetriever<TModel>(lambda));
            }
        }

        uint? IModelStateVersioner.GetVersion<TModel>(TModel model)
        {
            if (_keys.TryGetValue(typeof(TModel), out var keyRetriever) && _versions.TryGetValue(keyRetriever.GetKey(model), out var version))
            {
                return version;
            }

            // Returns null when the type was never registered or its key has no version yet.
            return default;
        }

        void IModelStateVersioner.UpdateVersion<TModel>(TModel model)
        {
            if (_keys.TryGetValue(typeof(TModel), out var keyRetriever))
            {
                // Versions only move up: with 5 stored, updating with 3 keeps 5, while updating
                // with 7 stores 7. Unregistered types are ignored.
                _versions.AddOrUpdate(keyRetriever.GetKey(model), model.Version, (key, existing) => Math.Max(existing, model.Version));
            }
        }
    }
}
