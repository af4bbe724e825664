/*
 * Payload reporting an application error with a code, an exception and a failure-state display
 * flag.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class ApplicationErrorEventArgs : EventArgs
{
    public int ErrorCode { get; set; }
    public bool DisplayInFailureState { get; set; }
    public Exception Exception { get; set; }
}
