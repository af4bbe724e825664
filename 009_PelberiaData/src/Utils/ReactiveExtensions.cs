/*
 * Turns a stream into pairs of previous and current values.
 */
using System.Reactive.Linq;

namespace Pelberia.Data.Utils;

public static class ReactiveExtensions
{
	/// <summary>
	/// The seed value becomes the first PreviousValue: with a seed of 0, a source emitting 1,2
	/// yields (0,1) and then (1,2).
	/// </summary>
	public static IObservable<Pair<TSource>> PairWithPrevious<TSource>(this IObservable<TSource> source, TSource currentValue)
		=> source.Scan(new Pair<TSource>(default, currentValue), (acc, current) => new Pair<TSource>(acc.CurrentValue, current));
	
	public struct Pair<TValue>(TValue previousValue, TValue currentValue)
	{
		public TValue PreviousValue { get; } = previousValue;
		public TValue CurrentValue  { get; } = currentValue;
	}
}
