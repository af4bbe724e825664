using Avalonia.Headless.XUnit;
using LanvaLix.Editor;
using Pelberia.Data;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

public class VideoEditTimelineTests
{
    [AvaloniaFact]
    public async Task A_live_capture_or_imported_video_edit_opens_in_the_timeline_of_a_teams_video()
    {
        using var editor = new SignedInEditor(signIn: false);
        // The edit that File > New > Live capture and Import video open.
        var edit = new CustomerEditState(new CustomerEdit { Id = "capture", EditType = EditDataEventArgs.ForLiveCapture().EditType });

        var bridge = await DependencyResolver.Container.GetService<ITimelineContentBridgeFactory>().Create<CustomerClipRowBaseViewModel>(edit, PresentationViewType.Timeline);

        Assert.IsType<TeamSourceEditTimelineBridge>(bridge);
    }
}
