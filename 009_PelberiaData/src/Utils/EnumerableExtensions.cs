/*
 * Sequence helpers for finding duplicates, dropping the last element, running side effects inside
 * a pipeline, and projecting the first or the only element.
 */
namespace Pelberia.Data.Utils;

public static class EnumerableExtensions
{
	public static T? FirstNonUniqueOrDefault<T>(this IEnumerable<T> values)
	{
		// Returns the first value that is added a second time, so [1,2,1,2] gives 1. It returns
		// default when every value is distinct, which cannot be told apart from a repeated default
		// value.
		var set = new HashSet<T>();
		foreach (var value in values)
			if (set.Add(value) == false)
				return value;

		return default;
	}
	
	public static IEnumerable<T> TakeAllButLast<T>(this IEnumerable<T> source)
	{
		// Lazily holds back one item and yields it only once a later item arrives, so [a,b,c]
		// yields a,b and an empty or single-item source yields nothing.
		using var it = source.GetEnumerator();
		var hasNext = false;
		var item    = default(T);
		while (true)
		{
			if (it.MoveNext() == false)
				yield break;

			if (hasNext)
				yield return item!;

			item    = it.Current;
			hasNext = true;
		}
	}
	
	public static IEnumerable<T> Tap<T>(this IEnumerable<T> source, Action<T> tapElement) =>  source.Select(element => element.TapObject(tapElement));
	public static T TapObject<T>(this T source, Action<T> tapAction)
	{
		tapAction(source);
		return source;
	}
	
	public static TResult? SelectFirstOrDefault<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult?> selector)
	{
		// An empty source or a null first element returns default without calling the selector.
		var item = source.FirstOrDefault();
		if (item is null) return default;
		return selector(item);
	}
	
	/// <summary>
	/// Count() enumerates the source, and First() enumerates it again. Zero elements or more than
	/// one element both give default.
	/// </summary>
	public static TResult? SelectSingleOrDefault<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) =>
		source.Count() == 1 ? selector(source.First()) : default;

	public static TSource? SelectSingleOrDefault<TSource>(this IEnumerable<TSource> source) =>
		source.Count() == 1 ? source.Single() : default;
}
