/*
 * Declares a content control that adds no members to ContentControl.
 */
using Avalonia.Controls;

namespace TelvaRia.Controls
{
  public class ShadowContainer : ContentControl;
}
