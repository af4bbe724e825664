using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.View.Infrastructure.UI.Infrastructure.UI.AttachedProperties;
using Pelberia.Editor.ViewModel.ViewModel.Media;
using System;

using Avalonia.Interactivity;
using Pelberia.Editor.Model.Extensions;
using System.Diagnostics.CodeAnalysis;
using Pelberia.Client.Core.Reporting;
using Avalonia.Media.Immutable;
using Pelberia.Editor.View.Media.Drawing;

namespace Pelberia.Editor.View.Media;

public partial class MediaPlayerHost : UserControl, IDisposable
{

}
