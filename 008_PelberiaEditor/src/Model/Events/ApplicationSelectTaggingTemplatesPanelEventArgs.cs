/*
 * Event arguments with no payload; the type adds nothing to EventArgs.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class ApplicationSelectTaggingTemplatesPanelEventArgs : EventArgs;
