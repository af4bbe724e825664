using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Xaml.Interactivity;
using DynamicData;
using Pelberia.Themes.Avalonia.Behaviors;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectionDialog : DialogBase
{
}
