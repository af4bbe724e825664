/*
 * Payload holding a header and a message for an application message box.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class ApplicationMessageBoxEventArgs:EventArgs
{
    public string Header { get; set; }
    public string Message { get; set; }
}
