/*
 * Bundles a stream with the WebClient that produces it and ties both to a CancellationToken.
 * Cancelling the token cancels the client's pending async work and raises Cancelled. Dispose
 * closes the stream, drops the token callback, cancels the client and raises Disposed, each in its
 * own try so that one failure does not skip the rest. Failures are reported through Error, and
 * exceptions thrown by Error handlers are swallowed.
 */
using System.IO;
using System;
using System.Net;
using System.Threading;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public class StreamWithCancel : IDisposable
    {
        public Stream Stream { get; set; }
        public WebClient Client { get; set; }

        public event EventHandler<Exception> Error; 
        public event EventHandler Cancelled;
        public event EventHandler Disposed;
        
        private CancellationTokenRegistration cancel;

        public StreamWithCancel(WebClient c, Stream s, CancellationToken t)
        {
            Stream = s;
            Client = c;

            // If the token is already cancelled, Register runs Cancel at once, before any handler
            // can be attached.
            cancel = t.Register(() => Cancel());
        }

        void Cancel()
        {
            try
            {
                Client?.CancelAsync();
                Cancelled?.Invoke(this, new EventArgs());
            }
            catch (Exception e)
            {
                try { Error?.Invoke(this, e); } catch { }
            }
        }

        public void Dispose()
        {
            try
            {
                Stream?.Dispose();
            }
            catch (Exception e)
            {
                try { Error?.Invoke(this, e); } catch { }
            }

            try
            {
                // Disposing the registration keeps a later cancellation from calling Cancel on a
                // disposed object.
                cancel.Dispose();
            }
            catch (Exception e)
            {
                try { Error?.Invoke(this, e); } catch { }
            }

            try
            {
                Client?.CancelAsync();
            }
            catch (Exception e)
            {
                try { Error?.Invoke(this, e); } catch { }
            }
            
            try
            {
                Disposed?.Invoke(this, new EventArgs());
            }
            catch (Exception e)
            {
                try { Error?.Invoke(this, e); } catch { }
            }
        }
    }
}
