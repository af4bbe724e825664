/*
 * Holds an inclusive minimum and maximum and keeps the minimum no greater than the maximum:
 * setting one bound past the other moves the other bound to the same value. Each change raises
 * PropertyChanged through ReactiveObject, and an assignment of the current value raises nothing.
 */
namespace Pelberia.Baseball.Model
{
    using System;
    using System.Collections.Generic;
    using ReactiveUI;

    public class Range<T> : ReactiveObject, IRange<T>, IEquatable<Range<T>>
        where T : struct, IEquatable<T>, IComparable<T>
    {
        protected T _minimum;
        protected T _maximum;

        public Range(T minimum, T maximum)
        {
            _minimum = minimum;
            _maximum = maximum;
        }

        public T Minimum
        {
            get => _minimum;
            set
            {
                if (_minimum.Equals(value))
                {
                    return;
                }

                _minimum = value;
                this.RaisePropertyChanged(nameof(Minimum));

                // Example: for 2-5, setting Minimum to 7 makes the range 7-7, with notifications
                // for Minimum and then Maximum.
                if (_maximum.CompareTo(value) < 0)
                {
                    // we are modifying range to be one single value
                    // no need to re-run condition sent event here
                    _maximum = value;
                    this.RaisePropertyChanged(nameof(Maximum));
                }
            }
        }

        public T Maximum
        {
            get => _maximum;
            set
            {
                if (_maximum.Equals(value))
                {
                    return;
                }

                _maximum = value;
                this.RaisePropertyChanged(nameof(Maximum));

                // Example: for 2-5, setting Maximum to 1 makes the range 1-1, notifying Maximum
                // and then Minimum.
                if (_minimum.CompareTo(value) > 0)
                {
                    // we are modifying range to be one single value
                    // no need to re-run condition sent event here
                    _minimum = value;
                    this.RaisePropertyChanged(nameof(Minimum));
                }
            }
        }

        public bool Equals(T minimum, T maximum)
            => _minimum.Equals(minimum) && _maximum.Equals(maximum);

        /// <summary>
        /// Goes through the setters, so notifications fire and a bound may be dragged on the way:
        /// copying 5-8 into 1-3 first gives 5-5, then 5-8.
        /// </summary>
        public void CopyFrom(Range<T> source)
        {
            Minimum = source.Minimum;
            Maximum = source.Maximum;
        }

        public override string ToString()
            => $"{_minimum}-{_maximum}";

        public virtual bool Contains(T value)
            => value.CompareTo(_minimum) >= 0 && value.CompareTo(_maximum) <= 0;

        public virtual bool Contains(double value)
            => value >= Convert.ToDouble(_minimum) && value <= Convert.ToDouble(_maximum);

        public bool Equals(Range<T> other)
            => !(other is null) && _minimum.Equals(other.Minimum) && _maximum.Equals(other.Maximum);
    }

    public sealed class RangeEqualityComparer<T> : IEqualityComparer<Range<T>>
        where T : struct, IEquatable<T>, IComparable<T>
    {
        /// <summary>
        /// Compares bounds only, through x; the hash below combines the same two bounds.
        /// </summary>
        public bool Equals(Range<T> x, Range<T> y)
            => x.Equals(y.Minimum, y.Maximum);

        public int GetHashCode(Range<T> obj)
            => obj.Minimum.GetHashCode() ^ obj.Maximum.GetHashCode();
    }
}
