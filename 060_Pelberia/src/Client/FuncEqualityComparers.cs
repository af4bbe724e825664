using System;
using System.Collections.Generic;

namespace Pelberia.Client;

/// <summary>Defines methods to support the comparison of objects for equality.</summary>
public class FuncEqualityComparer<T> : IEqualityComparer<T>
{
    /// <summary>
    /// Equality and hashing are supplied separately; the caller must keep them consistent, so items
    /// that compare equal return the same hash code.
    /// </summary>
    private readonly Func<T, T, bool> _callback;
    private readonly Func<T, int> _hashCodeCallback;

    /// <summary>
    ///     Initializes a new instance of the <see cref="FuncEqualityComparer{T}" /> class.
    /// </summary>
    /// <param name="callback">The callback.</param>
    /// <param name="hashCodeCallback">The hashCode function.</param>
    /// <exception cref="ArgumentNullException">callback</exception>
    public FuncEqualityComparer(Func<T, T, bool> callback, Func<T, int> hashCodeCallback)
    {
        ArgumentNullException.ThrowIfNull(callback);
        ArgumentNullException.ThrowIfNull(hashCodeCallback);

        _callback = callback;
        _hashCodeCallback = hashCodeCallback;
    }

    /// <inheritdoc />
    public bool Equals(T x, T y)
    {
        return _callback(x, y);
    }

    /// <inheritdoc />
    public int GetHashCode(T obj)
    {
        return _hashCodeCallback(obj);
    }
}


/// <summary>When you have a hash code function, you can just use that to null the equality function.</summary>
/// <seealso cref="Synergy.Client.FuncEqualityComparer&lt;T&gt;" />
public sealed class HashCodeEqualityComparer<T> : FuncEqualityComparer<T>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="HashCodeEqualityComparer{T}" /> class.
    /// </summary>
    /// <param name="hashCodeCallback">The hash code callback.</param>
    public HashCodeEqualityComparer(Func<T, int> hashCodeCallback)
        : base((arg1, arg2) => hashCodeCallback(arg1) == hashCodeCallback(arg2), hashCodeCallback)
    {
    }
}


/// <summary>IEqualityComparer implementation using an expression to compare the contents of the object.</summary>
/// <typeparam name="T">The type of the input.</typeparam>
/// <typeparam name="TP">The type of the output.</typeparam>
public sealed class FuncValueEqualityComparer<T, TP> : IEqualityComparer<T>
{
    private readonly Func<T, TP> _callback;

    /// <summary>
    ///     Initializes a new instance of the <see cref="FuncValueEqualityComparer{T, TP}" /> class.
    /// </summary>
    /// <param name="callback">The callback.</param>
    /// <exception cref="ArgumentNullException">callback</exception>
    public FuncValueEqualityComparer(Func<T, TP> callback)
    {
        ArgumentNullException.ThrowIfNull(callback);
        _callback = callback;
    }

    /// <inheritdoc />
    public bool Equals(T x, T y)
    {
        return Equals(_callback(x), _callback(y));
    }

    /// <inheritdoc />
    public int GetHashCode(T obj)
    {
        // The projection must not return null here, since GetHashCode is called on it directly.
        return _callback(obj).GetHashCode();
    }
}
