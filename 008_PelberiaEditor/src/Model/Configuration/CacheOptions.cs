/*
 * Holds a cache server name, and two instances compare equal exactly when their CacheServer
 * strings match, through both IEquatable and the object Equals override.
 */
using System;

namespace Pelberia.Editor.Model.Configuration
{
    public class CacheOptions : IEquatable<CacheOptions>
    {
        public string CacheServer { get; set; }

        public CacheOptions(string cacheServer)
        {
            CacheServer = cacheServer;
        }

        public bool Equals(CacheOptions? other)
        {
            if (other is null)
                return false;
            return CacheServer == other.CacheServer;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null) 
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact type check keeps derived instances from comparing equal to a plain
            // CacheOptions.
            if (obj.GetType() != GetType()) 
                return false;
            return Equals(obj as CacheOptions);
        }

        // ReSharper disable NonReadonlyMemberInGetHashCode
        public override int GetHashCode() => CacheServer.GetHashCode();
        // ReSharper restore NonReadonlyMemberInGetHashCode
    }
}
