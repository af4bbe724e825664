/*
 * Empty Style subclass, obsolete as an error, so any use fails compilation.
 */
using System;
using Avalonia;
using Avalonia.Data;
using Avalonia.Styling;

namespace Pelberia.Controls;

[Obsolete("don't use ConditionContentControl", true)]
public sealed class ConditionContentControlStyle : Style
{
}
