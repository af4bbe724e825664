/*
 * Terminal state that only carries the exception which caused the failure.
 */
using System;
namespace Pelberia.SourceManager.VMS.Services.LivePreview
{
    internal class FailedState : LivePreviewStateBase
    {
        public FailedState(Exception exception)
        {
            Exception = exception;
        }
        public Exception Exception { get; set; }
    }
}
