/*
 * A sealed ContentControl subtype that adds no members or behaviour.
 */
using Avalonia.Controls;

namespace TelvaRia.Controls;

public sealed class WarningBanner : ContentControl
{
}
