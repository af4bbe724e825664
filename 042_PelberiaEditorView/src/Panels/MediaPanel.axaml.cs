/*
 * Avalonia user control whose constructor only loads its markup-defined layout, adding no
 * behaviour in code.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform;
using ReactiveUI;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Themes;

namespace Pelberia.Editor.View.Panels
{
	public partial class MediaPanel
		: UserControl
	{
		public MediaPanel()
		{
			// Builds the controls declared in the paired markup; named elements exist only after
			// this call.
			InitializeComponent();
		}
	}
}
