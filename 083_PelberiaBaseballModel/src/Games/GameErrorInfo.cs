/*
 * Collects GameException instances in the order they are added and exposes them by enumeration.
 * The two count properties are set separately and are not derived from the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class GameErrorInfo : IEnumerable<GameException>
    {
        private readonly List<GameException> _errors = new List<GameException>();

        /// <summary>
        /// These totals are not updated by Add or Clear, so callers keep them in step with the list
        /// themselves.
        /// </summary>
        public int TotalErrorCount { get; set; }
        public int TotalWarningCount { get; set; }

        public void Add(GameException error)
        {
            ModelContract.RequiresArgumentNotNull(error != null, nameof(error));
            _errors.Add(error);
        }

        public void Clear() => _errors.Clear();

        public IEnumerator<GameException> GetEnumerator() => _errors.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _errors.GetEnumerator();
    }
}
