/*
 * Builds cache key strings shaped as Name(key=value,key=value), where the name defaults to the
 * calling member's name. Every With overload adds nothing for null, empty or empty-id input and
 * otherwise funnels into the string overload. The implicit conversion lets a builder be passed
 * wherever a key string is expected.
 */
using TelvaRia.Model;
using System.Runtime.CompilerServices;
using System.Text;

namespace TelvaRia.Data.Services
{
    internal class CacheKeyBuilder
    {
        private readonly string _name;

        private StringBuilder? _keyBuilder;
        
        public CacheKeyBuilder([CallerMemberName] string? entityName = null)
        {
            _name = entityName!;
        }

        public CacheKeyBuilder With(string key, object? value)
        {
            if (value == null)
                return this;

            return With(key, value.ToString()!);
        }

        public CacheKeyBuilder With<T>(string key, IReadOnlyCollection<T>? values)
        {
            if (values == null || !values.Any())
                return this;

            // Collection items are joined with commas, so values 3 and 5 under key "ids" become
            // "ids=3,5".
            var value = String.Join(",", values);

            return With(key, value);
        }

        public CacheKeyBuilder With(string entityName, EntityId entityId)
        {
            if (entityId.IsEmpty)
                return this;

            return With(entityName, entityId.Id);
        }

        public CacheKeyBuilder With(string key, string? value)
        {
            if (String.IsNullOrEmpty(value))
                return this;

            // The first pair creates the builder and later pairs add a comma first, so
            // With("a","1").With("b","2") on name "GetX" yields "GetX(a=1,b=2)".
            _keyBuilder = _keyBuilder?.Append(",") ?? new StringBuilder();
            _keyBuilder.Append($"{key}={value}");
            return this;
        }

        public override string ToString()
        {
            // With no pairs added, the key is the bare name without parentheses.
            if (_keyBuilder != null)
                return _name + "(" + _keyBuilder.ToString() + ")";

            return _name;
        }

        public static implicit operator string(CacheKeyBuilder b)
        {
            return b.ToString();
        }
    }
}
