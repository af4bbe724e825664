/*
 * Logging contract with six severity levels. Each level comes in a plain form and in a form that
 * also takes an exception. Every call carries an importance flag, an event name and a message
 * template.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public interface IVideoPlayerLogger
    {
        /// <summary>
        /// Values for the template go in the params array, so a caller may pass none, one or
        /// several after the template.
        /// </summary>
        void Verbose(bool important, string eventName, string template, params object[] parameters);
        void Debug(bool important, string eventName, string template, params object[] parameters);
        void Information(bool important, string eventName, string template, params object[] parameters);
        void Warning(bool important, string eventName, string template, params object[] parameters);
        void Error(bool important, string eventName, string template, params object[] parameters);
        void Fatal(bool important, string eventName, string template, params object[] parameters);

        /// <summary>
        /// The exception forms take the same arguments as the plain ones, but the exception comes
        /// before the template so that it is never swallowed into the trailing params array.
        /// </summary>
        void VerboseException(bool important, string eventName, Exception ex, string template, params object[] parameters);
        void DebugException(bool important, string eventName, Exception ex, string template, params object[] parameters);
        void InformationException(bool important, string eventName, Exception ex, string template, params object[] parameters);
        void WarningException(bool important, string eventName, Exception ex, string template, params object[] parameters);
        void ErrorException(bool important, string eventName, Exception ex, string template, params object[] parameters);
        void FatalException(bool important, string eventName, Exception ex, string template, params object[] parameters);
    }
}
