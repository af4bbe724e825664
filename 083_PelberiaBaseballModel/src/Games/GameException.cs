/*
 * A concrete game exception that passes each constructor straight to GameExceptionBase and retypes
 * Data, so callers get the typed lookup helpers without a cast.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public class GameException : GameExceptionBase
    {
        public GameException(string message) : base(message)
        {
        }

        public GameException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public GameException(string message, params object[] data) : base(message, data)
        {
        }

        public GameException(string message, Exception innerException, params object[] data)
            : base(message, innerException, data)
        {
        }

        /// <summary>
        /// The new modifier hides the IDictionary-typed override, but both return the same _data
        /// instance.
        /// </summary>
        public new GameExceptionData Data => _data;
    }
}
