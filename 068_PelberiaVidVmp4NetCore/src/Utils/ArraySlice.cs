/*
 * Holds two helpers for pooled buffers. ArraySlice is a checked (offset, length) window over an
 * array that also converts to Memory and ReadOnlyMemory. SharedArrayOwner rents an array from
 * ArrayPool and gives it back on Dispose.
 */
using System;
using System.Buffers;

namespace Pelberia.Vid.Vmp4Net.Core.Utils
{
    /// <summary>A window (offset, length) over an array, passed where the callers need the array itself.</summary>
    public readonly struct ArraySlice<T>
    {
        public T[] Array { get; }
        public int Offset { get; }
        public int Length { get; }

        public ArraySlice(T[] array) : this(array, 0, array.Length)
        {
        }

        public ArraySlice(T[] array, int offset, int length)
        {
            // Checks that the window fits inside the array: with 10 elements, offset 8 and length
            // 3 reach 11, which is more than 10, so this throws.
            if (offset < 0 || length < 0 || offset + length > array.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            Array = array;
            Offset = offset;
            Length = length;
        }

        /// <summary>
        /// Index 0 is Array[Offset]. The array itself checks the bounds, not this slice's Length.
        /// </summary>
        public T this[int index]
        {
            get => Array[Offset + index];
            set => Array[Offset + index] = value;
        }

        public ArraySlice<T> Slice(int offset, int length)
        {
            if (offset < 0 || length < 0 || offset + length > Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            // Offsets are relative to this slice: slicing (2, 4) from a slice at offset 5 gives
            // offset 7 in the same array.
            return new ArraySlice<T>(Array, Offset + offset, length);
        }

        public Span<T> AsSpan() => new Span<T>(Array, Offset, Length);

        public static implicit operator Memory<T>(ArraySlice<T> slice) => new Memory<T>(slice.Array, slice.Offset, slice.Length);

        public static implicit operator ReadOnlyMemory<T>(ArraySlice<T> slice) => new ReadOnlyMemory<T>(slice.Array, slice.Offset, slice.Length);
    }

    /// <summary>An array rented from the shared pool (at least the asked length) and given back on Dispose.</summary>
    public sealed class SharedArrayOwner<T> : IDisposable
    {
        private T[] _array;

        public SharedArrayOwner(int minimumLength)
        {
            // Rent may return a longer array than asked for, and Array exposes the whole rented
            // array, not just minimumLength elements.
            _array = ArrayPool<T>.Shared.Rent(minimumLength);
        }

        public ArraySlice<T> Array => new ArraySlice<T>(_array ?? throw new ObjectDisposedException(nameof(SharedArrayOwner<T>)));

        public void Dispose()
        {
            // Clearing the field first makes a second Dispose do nothing, so the array goes back
            // to the pool at most once, and any later Array access throws.
            var array = _array;
            _array = null;
            if (array != null)
            {
                ArrayPool<T>.Shared.Return(array);
            }
        }
    }
}
