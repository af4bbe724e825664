using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace System {
	/// <summary>
	/// Represents model contract pre-condition class. 
	/// Please check for more details: https://codecontracts.github.io/
	/// </summary>
	public static class ModelContract {
		/// <summary>
		/// Throws <see cref="ArgumentNullException"/> naming the value when it is null.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[DebuggerStepThrough]
		public static void PreCondition<T>(this T value, [CallerArgumentExpression(nameof(value))] string paramName = null) where T : class {
			if (value == null) {
				throw new ArgumentNullException(paramName);
			}
		}

		/// <summary>
		/// Preconditions are requirements which must be met when entering methods and objects.
		/// Represents a predicate that must be true for program execution to continue normally. 
		/// If the condition evaluates to false, the system failure behavior is triggered.
		/// </summary>
		/// <typeparam name="TException">The type of exception that must be thrown if the condition evaluates to false.</typeparam>
		/// <param name="condition">Boolean condition that must be true for normal execution to continue.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[DebuggerStepThrough]
		public static void Requires<TException>(bool condition) where TException : Exception, new() {
			// TException needs a parameterless constructor, so the thrown exception never carries
			// a message or parameter name.
			if (!condition) {
				throw new TException();
			}
		}

		/// <summary>
		/// Preconditions are requirements which must be met when entering methods and objects.
		/// Represents a predicate that must be true for program execution to continue normally.
		/// If the condition evaluates to false, the system failure behavior is triggered.
		/// This particular overload checks for <see cref="ArgumentNullException"/>.
		/// </summary>
		/// <param name="condition">Boolean condition that must be true for normal execution to continue.</param>
		/// <param name="paramName">Parameter name of the parameter which must not be null.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[DebuggerStepThrough]
		public static void RequiresArgumentNotNull(bool condition, string paramName = null) {
			// The caller computes the null test itself. This overload only names the parameter in
			// the thrown exception.
			if (!condition) {
				throw new ArgumentNullException(paramName);
			}
		}

		/// <summary>
		/// Throws <see cref="ArgumentNullException"/> naming the argument when the value is null.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[DebuggerStepThrough]
		public static void RequiresArgumentNotNull<T>(T value, [CallerArgumentExpression(nameof(value))] string paramName = null) where T : class {
			if (value == null) {
				throw new ArgumentNullException(paramName);
			}
		}

		/// <summary>
		/// Preconditions are requirements which must be met when entering methods and objects.
		/// Represents a predicate that must be true for program execution to continue normally.
		/// If the condition evaluates to false, the system failure behavior is triggered.
		/// This particular overload checks for <see cref="ArgumentNullException"/>.
		/// </summary>
		/// <param name="value">The checked value to be neither empty nor null.</param>
		/// <param name="paramName">Parameter name of the parameter which must not be null.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[DebuggerStepThrough]
		public static void RequiresArgumentNotNull(string value, string paramName) {
			// An empty string counts as missing here, so "" also throws ArgumentNullException
			// rather than ArgumentException.
			if (string.IsNullOrEmpty(value)) {
				throw new ArgumentNullException(paramName);
			}
		}
	}
}
