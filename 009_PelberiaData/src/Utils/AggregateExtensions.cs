/*
 * Splits clip operations into runs of consecutive items sharing one Action, keeping input order,
 * so equal actions separated by another land in different partitions: actions A, A, B, A give [A,
 * A], [B], [A].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaLix.Editor;

namespace Pelberia.Data.Utils;

public static class AggregateExtensions
{
	public static IEnumerable<CustomerClipOperationsPartition> Partition(this IEnumerable<CustomerClipOperation> input)
	{
		// The appended null sentinel makes the end of input show as a null Current, which stops
		// both the inner run and the outer loop.
		using var enumerator = input.Append(null).GetEnumerator();

		if (!enumerator.MoveNext())
		{
			yield break;
		}

		while (enumerator.Current != null)
		{
			yield return NextPartition(enumerator);
		}
	}

	/// <summary>
	/// ToArray is needed because GetOperations moves the shared enumerator; the run must be fully
	/// read before the outer loop checks Current again.
	/// </summary>
	private static CustomerClipOperationsPartition NextPartition(IEnumerator<CustomerClipOperation> enumerator)
	{
		var opState = enumerator.Current.Action;

		return new CustomerClipOperationsPartition
		{
			Action = opState,
			Operations = GetOperations(enumerator, opState).ToArray()
		};
	}

	private static IEnumerable<CustomerClipOperation> GetOperations(IEnumerator<CustomerClipOperation> enumerator,
		CustomerClipOperation.OperationState firstAction)
	{
		do
		{
			yield return enumerator.Current;
		}
		while (enumerator.MoveNext() && enumerator.Current?.Action == firstAction);
	}
}
