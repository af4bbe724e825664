using System;
using System.Collections.Generic;
using Serilog;
using Serilog.Context;
using Serilog.Events;
using Pelberia.VideoPlayer.Core;

namespace Pelberia.VideoPlayer.Logging
{
    // Wrapper of the Serilog static Log class. The reason this is necessary is
    // to add additional properties to each of the logged messages. This can not
    // be done when initializing the Serilog logging globally, since there is 
    // then no way to know which VideoPlayer instance the message is coming from.
    // The logger instance must be created by/for each VideoPlayer instance, and
    // then passed to the constructor of said VideoPlayer.

    // Additionally, it can be considered "clean code" to let the VideoPlayer
    // only know about its own logger, and not be tied to specific third party
    // logging libraries such as Serilog. (Although in this example context we
    // don't really gain that much from that.)
    public class VideoPlayerSerilogLogger : IVideoPlayerLogger
    {
        private static readonly object _logLock;
        private static readonly object _limitsLock;
        private static List<LogLimitInterval> _limitIntervals;
        private static System.Threading.Timer _increaseLimitTimer;

        private Guid _playerId;
        private string _playerVersion;
        private string _playerIdentifier;

        static VideoPlayerSerilogLogger()
        {
            _logLock = new object();
            _limitsLock = new object();
            _limitIntervals = new List<LogLimitInterval>();

            _limitIntervals = new List<LogLimitInterval>()
            {
                new LogLimitInterval(10, TimeSpan.FromSeconds(10)), // Max 10 messages every 10 s
                new LogLimitInterval(50, TimeSpan.FromMinutes(5)), // Max 50 messages every 5 min
            };

            // The buckets are static, so all players share one budget. Until the first tick after
            // 2 s, every bucket is empty and non-important messages are dropped.
            _increaseLimitTimer = new System.Threading.Timer(increaseLimitTimerCallback, null, 2000, 2000); // Increase the limits every 2 s
        }

        public VideoPlayerSerilogLogger(string playerIdentifier, Guid playerId, string playerVersion)
        {
            _playerId = playerId;
            _playerVersion = playerVersion;
            _playerIdentifier = playerIdentifier;

            // These properties are pushed only for this one startup message, which goes straight
            // to Log and so never uses the rate budget.
            using (LogContext.PushProperty("Area", "VideoPlayer"))
            using (LogContext.PushProperty("PlayerIdentifier", _playerIdentifier))
            using (LogContext.PushProperty("PlayerVersion", _playerVersion))
            using (LogContext.PushProperty("PlayerInstance", _playerId))
            {
                Log.Information("Initializing logger.");
            }
        }

        /// <summary>
        /// Refills each bucket in proportion to elapsed time rather than per tick, so a late or
        /// skipped tick still adds the right amount. Example: after 2 s the 10-per-10-s bucket
        /// gains 2/10*10 = 2, and the 50-per-5-min bucket gains 2/300*50, about 0.33.
        /// </summary>
        private static void increaseLimitTimerCallback(object state)
        {
            lock (_limitsLock)
            {
                DateTime now = DateTime.Now;

                foreach (LogLimitInterval limitInterval in _limitIntervals)
                {
                    TimeSpan timeSinceLastIncrease = now - limitInterval.LastIncrease;
                    // On the first tick LastIncrease is DateTime.MinValue, so this is enormous. It
                    // is only usable because the next line caps it.
                    double numToAdd = timeSinceLastIncrease.TotalSeconds / limitInterval.Interval.TotalSeconds * limitInterval.AllowedInIntervalMax;

                    limitInterval.MessagesAvailable += numToAdd;
                    // The cap limits a burst after an idle spell to the interval's max. Without
                    // it, unused allowance would pile up without limit.
                    limitInterval.MessagesAvailable = Math.Min(limitInterval.MessagesAvailable, limitInterval.AllowedInIntervalMax); // Cap at max allowed in interval
                    // Takes the same `now` for every bucket, so they all measure the next refill
                    // from one point in time.
                    limitInterval.LastIncrease = now;
                }
            }
        }

        public void Verbose(bool important, string eventName, string template, params object[] parameters)
        {
            LogMessage(important, eventName, LogEventLevel.Verbose, template, parameters);
        }

        public void Debug(bool important, string eventName, string template, params object[] parameters)
        {
            LogMessage(important, eventName, LogEventLevel.Debug, template, parameters);
        }

        public void Information(bool important, string eventName, string template, params object[] parameters)
        {
            LogMessage(important, eventName, LogEventLevel.Information, template, parameters);
        }

        public void Warning(bool important, string eventName, string template, params object[] parameters)
        {
            LogMessage(important, eventName, LogEventLevel.Warning, template, parameters);
        }

        public void Error(bool important, string eventName, string template, params object[] parameters)
        {
            LogMessage(important, eventName, LogEventLevel.Error, template, parameters);
        }

        public void Fatal(bool important, string eventName, string template, params object[] parameters)
        {
            LogMessage(important, eventName, LogEventLevel.Fatal, template, parameters);
        }

        public void VerboseException(bool important, string eventName, Exception ex, string template, params object[] parameters)
        {
            LogException(important, eventName, LogEventLevel.Verbose, ex, template, parameters);
        }

        public void DebugException(bool important, string eventName, Exception ex, string template, params object[] parameters)
        {
            LogException(important, eventName, LogEventLevel.Debug, ex, template, parameters);
        }

        public void InformationException(bool important, string eventName, Exception ex, string template, params object[] parameters)
        {
            LogException(important, eventName, LogEventLevel.Information, ex, template, parameters);
        }

        public void WarningException(bool important, string eventName, Exception ex, string template, params object[] parameters)
        {
            LogException(important, eventName, LogEventLevel.Warning, ex, template, parameters);
        }

        public void ErrorException(bool important, string eventName, Exception ex, string template, params object[] parameters)
        {
            LogException(important, eventName, LogEventLevel.Error, ex, template, parameters);
        }

        public void FatalException(bool important, string eventName, Exception ex, string template, params object[] parameters)
        {
            LogException(important, eventName, LogEventLevel.Fatal, ex, template, parameters);
        }

        /// <summary>
        /// Important messages skip the budget entirely. Others need at least one whole message left
        /// in every bucket, and sending one takes one from every bucket.
        /// </summary>
        private void LogMessage(bool important, string eventName, LogEventLevel level, string template, params object[] parameters)
        {
            if (!important)
            {
                lock (_limitsLock)
                {
                    // Checking all buckets before changing any keeps this all-or-nothing. A
                    // dropped message must not use up one bucket's share while another bucket
                    // refuses it.
                    if (!_limitIntervals.TrueForAll((limitInterval) => limitInterval.MessagesAvailable >= 1))
                    {
                        return;
                    }
                    
                    // This runs under the same lock as the refill timer, so a tick cannot happen
                    // between the check and the decrement.
                    _limitIntervals.ForEach((limitInterval) => limitInterval.MessagesAvailable -= 1);
                }
            }

            try
            {
                // The synchronization locks are used in this way in order to ensure that the logging is done in synchronous order,
                // even if multiple threads log messages.
                // NOTE: This might not be necessary if the Serilog logging can be guaranteed to be done in order (synchronously).
                lock (_logLock)
                {
                    // The pushed properties apply only inside these usings and are removed in
                    // reverse order on exit, so each entry carries this player's tags and nothing
                    // carries over to the next call.
                    using (LogContext.PushProperty("Area", "VideoPlayer"))
                    using (LogContext.PushProperty("PlayerIdentifier", _playerIdentifier))
                    using (LogContext.PushProperty("PlayerVersion", _playerVersion))
                    using (LogContext.PushProperty("PlayerEvent", eventName))
                    using (LogContext.PushProperty("PlayerInstance", _playerId))
                    {
                        // The budget is already taken at this point. If the write throws below,
                        // that message still counts against the limit.
                        Log.Write(level, template, parameters);
                    }
                }
            }
            catch
            {
                // Catch all potential logging errors, since there is probably no reason to crash the whole player
                // because of this.
            }
        }

        /// <summary>
        /// Uses the same budget rules as LogMessage: important skips the limit, otherwise one
        /// message is taken from every bucket only if every bucket has at least one.
        /// </summary>
        private void LogException(bool important, string eventName, LogEventLevel level, Exception ex, string template, params object[] parameters)
        {
            if (!important)
            {
                lock (_limitsLock)
                {
                    // All-or-nothing check across every bucket, under the lock shared with the
                    // refill timer.
                    if (!_limitIntervals.TrueForAll((limitInterval) => limitInterval.MessagesAvailable >= 1))
                    {
                        return;
                    }

                    _limitIntervals.ForEach((limitInterval) => limitInterval.MessagesAvailable -= 1);
                }
            }

            try
            {
                // The synchronization locks are used in this way in order to ensure that the logging is done in synchronous order,
                // even if multiple threads log messages.
                // NOTE: This might not be necessary if the Serilog logging can be guaranteed to be done in order (synchronously).
                lock (_logLock)
                {
                    using (LogContext.PushProperty("Area", "VideoPlayer"))
                    using (LogContext.PushProperty("PlayerIdentifier", _playerIdentifier))
                    using (LogContext.PushProperty("PlayerVersion", _playerVersion))
                    using (LogContext.PushProperty("PlayerEvent", eventName))
                    using (LogContext.PushProperty("PlayerInstance", _playerId))
                    {
                        // Passing the exception separately lets Serilog attach it to the event,
                        // not just format it into the template.
                        Log.Write(level, ex, template, parameters);
                    }
                }
            }
            catch
            {
                // Catch all potential logging errors, since there is probably no reason to crash the whole player
                // because of this.
            }
        }
    }
}
