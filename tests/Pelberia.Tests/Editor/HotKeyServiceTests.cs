using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Configuration.Migrations;
using Pelberia.Editor.Services.Configuration;

namespace Pelberia.Tests.Editor;

public class HotKeyServiceTests
{
    internal sealed class InlineDispatcher : IDispatcher
    {
        public bool CheckAccess() => true;
        public void BeginInvoke(Action a) => a();
        public void Invoke(Action a) => a();
        public Task InvokeAsync(Action a) { a(); return Task.CompletedTask; }
        public Task InvokeAsync(Func<Task> a) => a();
    }

    private sealed class Recorder : IAppActionTarget
    {
        public List<(ActionKeys, bool)> Received { get; } = new();
        public bool Execute(ActionKeys action, HotKey key) { Received.Add((action, key.IsKeyUp)); return true; }
    }

    private sealed class NoToggle : ISessionPlaybackRateToggle
    {
        public void ToggleForward() { }
        public void ToggleReverse() { }
    }

    [Fact]
    public void A_tap_of_the_presentation_faster_key_steps_forward_through_the_app_actions()
    {
        var actions = new AppActionService();
        var recorder = new Recorder();
        actions.Register(recorder, new[] { ActionKeys.Forward });
        using var service = new PresentationHotKeyService(actions, new InlineDispatcher());

        Assert.True(actions.Execute(ActionKeys.HandPickPresentationFaster, HotKey.None));
        Assert.True(actions.Execute(ActionKeys.HandPickPresentationFaster, HotKey.None.WithKeyUp()));

        Assert.Equal(new[] { (ActionKeys.Forward, false) }, recorder.Received);
    }

    [Fact]
    public void A_tap_of_the_media_stop_key_toggles_play_through_the_app_actions()
    {
        var actions = new AppActionService();
        var recorder = new Recorder();
        actions.Register(recorder, new[] { ActionKeys.TogglePlay });
        using var service = new PressAndHoldHotKeyService(actions, TimeProvider.System, new InlineDispatcher(), new NoToggle());

        Assert.True(actions.Execute(ActionKeys.MediaStop, HotKey.None));
        Assert.True(actions.Execute(ActionKeys.MediaStop, HotKey.None.WithKeyUp()));

        Assert.Equal(ActionKeys.TogglePlay, Assert.Single(recorder.Received).Item1);
    }

    // The next start reads back the hot keys the first one stored: the layout's Alt+T still opens the text overlay box,
    // though the action has no description of its own.
    [Fact]
    public void The_stored_hot_keys_read_back_at_the_next_start_keep_the_edit_text_overlay_key()
    {
        HotKey.Init(new Pelberia.Client.Skia.Services.AvaloniaHotKeyConfig());
        var stored = new StorageEntity<List<AppAction.OldV1>> { Data = new SynergyLayout().Select(a => a.ToV1()).ToList() };

        var actions = stored.Migrate(new SynergyLayout().ToList())!.Data;

        Assert.Equal(new HotKey(ModifierKeys.Alt, Key.T), actions.Single(a => a.ActionKey == ActionKeys.EditTextOverlay).Key);
    }

    // A system press-and-hold key is held, then another key with no system binding is pressed:
    // the held action gets its release, so fast forward stops.
    [Fact]
    public void A_held_system_fast_forward_key_ends_when_an_unbound_key_is_pressed()
    {
        HotKey.Init(new Pelberia.Client.Skia.Services.AvaloniaHotKeyConfig());
        var actions = new AppActionService();
        actions.SystemActions.AddOrUpdate(new AppAction(ActionKeys.FastForward2x, new HotKey(Key.L)));
        var executor = new Pelberia.Editor.Infrastructure.HotKeyExecutor(actions);
        var received = new List<(ActionKeys, bool)>();
        bool Handle(ActionKeys action, HotKey key) { received.Add((action, key.IsKeyUp)); return true; }

        Assert.Equal(Pelberia.Editor.Infrastructure.HotKeyExecutionResult.Started, executor.Execute(new HotKey(Key.L), Handle));
        Assert.Equal(Pelberia.Editor.Infrastructure.HotKeyExecutionResult.Finished, executor.Execute(new HotKey(Key.K), Handle));

        Assert.Equal(new[] { (ActionKeys.FastForward2x, false), (ActionKeys.FastForward2x, true) }, received);
    }

    // In the Teltevel layout Ctrl+M mutes, as in the default layout, and merging the selected clips
    // has a key of its own.
    [Fact]
    public void The_teltevel_layout_reaches_both_mute_and_merge_clips_from_the_keyboard()
    {
        HotKey.Init(new Pelberia.Client.Skia.Services.AvaloniaHotKeyConfig());
        var actions = new AppActionService();
        actions.Reset(new TeltevelLayout());
        var executor = new Pelberia.Editor.Infrastructure.HotKeyExecutor(actions);
        var received = new List<ActionKeys>();
        bool Handle(ActionKeys action, HotKey key) { received.Add(action); return true; }

        executor.Execute(new HotKey(ModifierKeys.Ctrl, Key.M), Handle);
        executor.Execute(new HotKey(ModifierKeys.Ctrl | ModifierKeys.Shift, Key.M), Handle);

        Assert.Equal(new[] { ActionKeys.ToggleMute, ActionKeys.MergeSelectedClips }, received);
    }

    // A tagging shape's key entry shows its hot key as text and reads the text back: Ctrl with
    // NumPad + stays that key, though the key's own name holds the separator.
    [Fact]
    public void A_shape_hot_key_on_numpad_plus_reads_back_from_the_text_its_key_entry_shows()
    {
        HotKey.Init(new Pelberia.Client.Skia.Services.AvaloniaHotKeyConfig());
        var converter = new Pelberia.Client.Controls.Tagging.Converters.HotKeyToStringConverter();
        var hotKey = new HotKey(ModifierKeys.Ctrl, Key.NumPadPlus);

        var text = converter.Convert(hotKey, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);

        Assert.Equal(hotKey, converter.ConvertBack(text, typeof(HotKey), null, System.Globalization.CultureInfo.InvariantCulture));
    }

    // An older layout still gives the trim end point ] as its alternate key: the start's intervention
    // takes it off.
    [Fact]
    public void The_start_intervention_takes_the_right_bracket_off_the_trim_end_point()
    {
        HotKey.Init(new Pelberia.Client.Skia.Services.AvaloniaHotKeyConfig());
        var actions = new AppActionService();
        actions.Actions.AddOrUpdate(new AppAction(ActionKeys.SetNewOutPoint, Key.O, Key.RightSquareBracket));

        Assert.True(new RemoveRightBracketAlternateKeyFromSetTrimOutInternalIntervention(actions).Execute().Result);

        Assert.Equal(HotKey.None, actions.Actions.Single(a => a.ActionKey == ActionKeys.SetNewOutPoint).AlternativeKey);
    }
}
