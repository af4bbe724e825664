using System;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels;

public partial class PlaylistPanel : PanelBase<PlaylistPanelViewModel, CustomerClipRowBaseViewModel>, IDisposable {
}
