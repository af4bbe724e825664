/*
 * Pairs a model with a display name. Equality and hashing use the model alone, so two wrappers
 * with different names but equal models compare equal, and a wrapper also equals its bare model.
 */
using System;
using ReactiveUI;

namespace Pelberia.Common
{
    public class NamedModel<T> : IEquatable<NamedModel<T>>, IEquatable<T>
    {
        public NamedModel(T model, string name)
        {
            Model = model;
            Name = name;
        }

        public T Model { get; }

        public string Name { get; }

        public virtual bool Equals(NamedModel<T> other)
        {
            return other != null && object.Equals(Model, other.Model);
        }

        public override bool Equals(object obj)
        {
            if (obj is NamedModel<T>)
                return Equals((NamedModel<T>)obj);

            if (obj is T)
                return Equals((T)obj);

            return false;
        }

        public virtual bool Equals(T other)
        {
            return object.Equals(Model, other);
        }

        /// <summary>
        /// The hash matches Equals: a null model hashes to 0, and otherwise the model's own hash is
        /// used.
        /// </summary>
        public override int GetHashCode()
        {
            if (Model == null)
                return 0;

            return Model.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A null wrapper converts to default(T) instead of throwing.
        /// </summary>
        public static implicit operator T(NamedModel<T> namedModel)
        {
            if (namedModel == null)
            {
                return default(T);
            }
            else
            {
                return namedModel.Model;
            }
        }
    }
}
