using System.Reflection;
using DynamicData;
using LanvaLix.Editor;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.VideoPlayer.Core;
using CorePlaylistItem = Pelberia.VideoPlayer.Core.PlaylistItem;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.Editor;

public class EditorStartServicesTests
{
    [Fact]
    public async Task The_player_control_opens_an_hls_item_as_the_master_playlist_of_its_asset_on_the_delivery_host()
    {
        // The player fake answers nothing, so the test reads only the calls that the adapter makes
        // on it.
        var player = Fake<IVideoPlayer>(out var calls);
        var configuration = Fake<IAppConfigurationService>(out _, (m, _) => m.Name == "get_VideoDeliveryHost" ? "https://delivery.example/" : null);
        // CheckAccess answers true, as if the adapter were always called on the dispatcher's own
        // thread.
        var dispatcher = Fake<IDispatcher>(out _, (m, _) => m.Name == nameof(IDispatcher.CheckAccess) ? true : null);
        var control = new FFMEVideoPlayerAdapter(player, null, configuration, dispatcher);

        await control.Open(new HlsPlaylistItem { AssetId = "a1", InitialPosition = TimeSpan.FromSeconds(3) }, CancellationToken.None);

        // Single also requires that Open made exactly one LoadPlaylist call.
        var load = calls.Single(c => c.Method == nameof(IVideoPlayer.LoadPlaylist));
        Assert.Equal("https://delivery.example/a1/hls/master.m3u8", ((IEnumerable<CorePlaylistItem>)load.Args[0]).Single().Uri);
        // The fourth load argument carries the item's 3 second start position.
        Assert.Equal(TimeSpan.FromSeconds(3), load.Args[3]);
    }

    [Fact]
    public void Only_messages_arriving_unread_after_the_first_load_are_notified()
    {
        // Messages are keyed by Id, so AddOrUpdate with an Id that is already there replaces that
        // message instead of adding one.
        var messages = new SourceCache<ChatMessage, string>(m => m.Id);
        // This message is in the cache before Start, so it counts as part of the first load and
        // must not be notified.
        messages.AddOrUpdate(new ChatMessage { Id = "stored", EditId = "e0", Text = "from before" });
        var messaging = Fake<IMessagingService>(out _, (m, _) => m.Name == "get_Messages" ? messages.AsObservableCache() : null);
        var notifications = Fake<ISystemNotificationService>(out var shown);
        new MessagingNotificationsService(messaging, notifications, null).Start();

        // Added after Start but already marked read, so it must raise no notification.
        messages.AddOrUpdate(new ChatMessage { Id = "read", EditId = "e1", Text = "seen", IsReadByCurrentUser = true });
        messages.AddOrUpdate(new ChatMessage { Id = "new", EditId = "e2", Text = "hello" });

        // Of the three messages, only "new" qualifies; Show gets its text as the second argument
        // and its edit id as the fifth.
        var show = Assert.Single(shown, c => c.Method == nameof(ISystemNotificationService.Show));
        Assert.Equal("hello", show.Args[1]);
        Assert.Equal("e2", show.Args[4]);
    }

    [Fact]
    public void A_thread_counts_its_unread_messages_and_the_edit_stats_hold_it_by_clip()
    {
        // Two messages in edit e1, clip c1: m1 is read and older, m2 is unread and a day later.
        var stored = new[]
        {
            new ChatMessage { Id = "m1", EditId = "e1", ClipId = "c1", Text = "a", Created = new DateTime(2026, 1, 1), IsReadByCurrentUser = true },
            new ChatMessage { Id = "m2", EditId = "e1", ClipId = "c1", Text = "b", Created = new DateTime(2026, 1, 2) },
        };
        var chat = Fake<Pelberia.Data.Queries.IDataChatMessagesProvider>(out _, (m, _) => m.Name == "Search" ? Task.FromResult<IEnumerable<ChatMessage>>(stored) : null);
        var data = Fake<Pelberia.Data.Queries.IDataProvider>(out _, (m, _) => m.Name == "get_ChatMessages" ? chat : null);
        // An aggregator with no change stream: only the stored messages come in.
        var aggregator = (Pelberia.Data.Composition.DataAggregator)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Pelberia.Data.Composition.DataAggregator));
        // The user context fake answers nothing, so no one is signed in; the null argument is
        // passed through unchanged.
        var service = new MessagingService(data, aggregator, null, Fake<Pelberia.Data.IUserContext>(out _));

        service.Start();

        var thread = service.GetMessageStatsForEdit("e1").ClipStats["c1"];
        // Two messages in total, one of them unread (m2), and the last one by Created is m2, whose
        // display text here is "b".
        Assert.Equal((2, 1, "b"), (thread.TotalMessages, thread.UnreadMessages, thread.LastMessage.DisplayTextWithInitials));
    }

    // The service starts before anyone signs in; the signed-in user's messages load then.
    [Fact]
    public void The_messages_load_once_a_user_signs_in()
    {
        // Search reads this flag each time it is called, so the same fake answers an empty list
        // before sign-in and the stored message after it.
        var signedIn = false;
        var stored = new[] { new ChatMessage { Id = "m1", EditId = "e1", ClipId = "c1", Text = "a", Created = new DateTime(2026, 1, 1) } };
        var chat = Fake<Pelberia.Data.Queries.IDataChatMessagesProvider>(out _, (m, _) => m.Name == "Search" ? Task.FromResult<IEnumerable<ChatMessage>>(signedIn ? stored : []) : null);
        var data = Fake<Pelberia.Data.Queries.IDataProvider>(out _, (m, _) => m.Name == "get_ChatMessages" ? chat : null);
        var aggregator = (Pelberia.Data.Composition.DataAggregator)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Pelberia.Data.Composition.DataAggregator));
        Action? loaded = null;
        // The handler that the service attaches to the user's Loaded event is captured here, so
        // the test can raise that event by hand.
        var user = Fake<Pelberia.Data.IUserContext>(out _, (m, a) => { if (m.Name == "add_Loaded") loaded += (Action)a[0]; return null; });
        var service = new MessagingService(data, aggregator, null, user);

        service.Start();
        Assert.Empty(service.Messages.Items);
        signedIn = true;
        // Raising Loaded stands for a sign-in and makes the service search again, this time with
        // the stored message.
        loaded!();

        Assert.Equal("a", Assert.Single(service.Messages.Items).Text);
    }

    [Fact]
    public async Task A_signed_in_user_without_a_fetched_edits_file_gets_the_stored_edits_listed()
    {
        var profile = Fake<Pelberia.Data.IUserProfile>(out _, (m, _) => m.Name == "get_UserName" ? "coach" : null);
        var user = Fake<Pelberia.Data.IUserContext>(out _, (m, _) => m.Name == "get_Current" ? profile : null);
        var edits = Fake<Pelberia.Data.Queries.IDataEditsProvider>(out _, (m, _) => m.Name == "GetAll"
            ? Task.FromResult<IEnumerable<Pelberia.Data.CustomerEditState>>([new Pelberia.Data.CustomerEditState(new CustomerEdit { Id = "e1" })]) : null);
        var data = Fake<Pelberia.Data.Queries.IDataProvider>(out _, (m, _) => m.Name == "get_Edits" ? edits : null);
        // The storage fake answers nothing, so there is no fetched edits file and the store falls
        // back to the edits that the data provider lists.
        var storage = Fake<Pelberia.Data.Storage.IStorageManager>(out _);

        var store = new Pelberia.Editor.Infrastructure.Services.Media.Local.FetchedEditsInfoStore(storage, user, data);
        // The store loads in the background after construction, so the test polls up to 100 times
        // at 50 ms, about 5 seconds, before asserting.
        for (var i = 0; i < 100 && !store.IsLoaded; i++) await Task.Delay(50);

        Assert.True(store.IsLoaded);
        Assert.Equal(["e1"], store.GetFetchedEdits());
    }
}
