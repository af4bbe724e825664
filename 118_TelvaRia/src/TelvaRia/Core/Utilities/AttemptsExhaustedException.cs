/*
 * Signals that the maximum number of attempts was reached, carrying the attempt count and, as an
 * AggregateException, all failures passed in as inner exceptions.
 */
using System;

namespace TelvaRia.Core.Utilities
{
    public class AttemptsExhaustedException : AggregateException
    {
        public AttemptsExhaustedException(int attemptsCount, params Exception[] innerExceptions) :
            base("Maximum number of attempts reached.", innerExceptions)
        {
            AttemptsCount = attemptsCount;
        }

        public int AttemptsCount
        {
            get;
        }
    }
}
