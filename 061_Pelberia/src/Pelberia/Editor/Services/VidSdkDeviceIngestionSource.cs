/*
 * Builds the video and audio capture source lists offered for ingestion.
 * VidSdkIngestionSourcesFactory wraps each device reported by the SDK and appends four fixed RTMP
 * and RTSP stream entries to the video list. The other two factories wrap any
 * IIngestionSourcesFactory. One drops screen-capture devices and recomputes each source's
 * IsSupported flag, and the other puts a "None" entry first in the audio list.
 * DeviceOrNullIfNoneAudio then maps that placeholder back to no device.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.Vid.Sdk.Model.Encode;
using Pelberia.Vid.Sdk.Model.Media;


namespace Pelberia.Editor.Services;


public class VidSdkDeviceIngestionSource : IngestionSource
{

    /// <summary>
    /// Settable so that PublicIngestionSourcesFactory can overwrite the flag on sources it
    /// receives.
    /// </summary>
    public override bool IsSupported { get; set; } = true;

    public VidSdkDeviceIngestionSource(Device device)
    {
        Device = device ?? throw new ArgumentNullException();
    }


    public override Device Device { get; }


}


public class NoneAudioIngestionSource : IngestionSource
{
    /// <summary>
    /// Each instance builds its own placeholder device, so instances never share a Device object.
    /// </summary>
    public override Device Device { get; } = new Device()
    {
        Name = "DALTATOIngestionSourceAudioNone",
        NameDisplay = "None",
        DeviceType = DeviceType.UnknownDeviceType
    };

    public override bool IsSupported { get; set; } = true;
}


public class VidSdkIngestionSourcesFactory : IIngestionSourcesFactory
{

    /// <summary>
    /// Virtual so a derived factory can supply a different device list without changing
    /// GetAllAsync.
    /// </summary>
    protected virtual System.Threading.Tasks.Task<DeviceList> GetSystemDevicesList()
    {
        return VidSdkEncoder.GetDevicesList();
    }

    public async System.Threading.Tasks.Task<(IEnumerable<IngestionSource> video, IEnumerable<IngestionSource> audio)> GetAllAsync()
    {
        var devices = await GetSystemDevicesList();
        // The Cast makes this a List<IngestionSource>, which AddRange needs to accept the custom
        // sources below.
        var video = devices.Video
            .Select(d => new VidSdkDeviceIngestionSource(d))
            .Cast<IngestionSource>()
            .ToList();


        // The custom stream entries always come after the SDK video devices.
        video.AddRange(GetCustomVideoSources());

        // Audio gets no custom entries, and the list of derived sources is returned through
        // IEnumerable covariance.
        var audio = devices.Audio
            .Select(d => new VidSdkDeviceIngestionSource(d))
            .ToList();

        return (video, audio);
    }

    internal static List<IngestionSource> GetCustomVideoSources()
    {
        var sources = new List<IngestionSource>();

        // This entry and the next share the same Name, and only the "OBS" Tag on the second tells
        // them apart.
        var acceptRtmpKeemtion = new VidSdkDeviceIngestionSource(new Device
        {
            DeviceCaptureSystem = DeviceCaptureSystem.UnknownDeviceCaptureSystem,
            NameDisplay = "Accept RTMP Stream (Bralavan)",
            Name = "__local-RTMP-stream__",
            MediaType = MediaType.Video,
            DeviceType = DeviceType.UnknownDeviceType
        }); 

        sources.Add(acceptRtmpKeemtion);

        var acceptRtmpObs = new VidSdkDeviceIngestionSource(new Device
        {
            DeviceCaptureSystem = DeviceCaptureSystem.UnknownDeviceCaptureSystem,
            NameDisplay = "Accept RTMP Stream (OBS)",
            Name = "__local-RTMP-stream__",
            MediaType = MediaType.Video,
            DeviceType = DeviceType.UnknownDeviceType
        })
        {
            Tag = "OBS"
        };

        sources.Add(acceptRtmpObs);

        var connectRtmp = new VidSdkDeviceIngestionSource(new Device
        {
            DeviceCaptureSystem = DeviceCaptureSystem.UnknownDeviceCaptureSystem,
            NameDisplay = "Connect to RTMP Stream",
            Name = "__remote-RTMP-stream__",
            MediaType = MediaType.Video,
            DeviceType = DeviceType.UnknownDeviceType
        });

        sources.Add(connectRtmp);

        var connectRtsp = new VidSdkDeviceIngestionSource(new Device
        {
            DeviceCaptureSystem = DeviceCaptureSystem.UnknownDeviceCaptureSystem,
            NameDisplay = "Connect to RTSP Stream",
            Name = "__remote-RTSP-stream__",
            MediaType = MediaType.Video,
            DeviceType = DeviceType.UnknownDeviceType
        });

        sources.Add(connectRtsp);

        return sources;
    }



}


public class PublicIngestionSourcesFactory : IIngestionSourcesFactory
{
    private readonly IIngestionSourcesFactory _factory;

    public PublicIngestionSourcesFactory(IIngestionSourcesFactory factory)
    {
        _factory = factory ?? throw new ArgumentNullException(nameof(factory));
    }

    public async System.Threading.Tasks.Task<(IEnumerable<IngestionSource> video, IEnumerable<IngestionSource> audio)> GetAllAsync()
    {
        var (video, audio) = await _factory.GetAllAsync();
        // UpdateUnsupportedSources is an iterator, so the filtering and flag updates run lazily
        // each time a returned sequence is enumerated. They change the inner factory's source
        // objects in place.
        return (UpdateUnsupportedSources(video), UpdateUnsupportedSources(audio));
    }

    private IEnumerable<IngestionSource> UpdateUnsupportedSources(IEnumerable<IngestionSource> ingestionSources)
    {
        foreach (var source in ingestionSources.Where(s => IsDeviceAllowed(s.Device)))
        {
            // For example, the custom RTMP and RTSP entries are UnknownDeviceType, so their flag
            // depends on IsNetworkStream, while ordinary SDK devices fall to the default arm and
            // are supported.
            source.IsSupported = source.Device is not null && IsDeviceSupported(source.Device);
            yield return source;
        }
    }
    /// <summary>
    /// Screen-capture devices are removed from the list entirely, not just marked unsupported.
    /// </summary>
    private bool IsDeviceAllowed(Device device)
    {
        return device.DeviceType != DeviceType.Screencapture;
    }

    private bool IsDeviceSupported(Device device)
    {
        return device.DeviceType switch
        {
            DeviceType.Screencapture => false,
            DeviceType.UnknownDeviceType => device.IsNetworkStream(),
            _ => true
        };
    }
}


public class NoneAudioPrependingIngestionSourcesFactory : IIngestionSourcesFactory
{
    private readonly IIngestionSourcesFactory _factory;

    public NoneAudioPrependingIngestionSourcesFactory(IIngestionSourcesFactory factory)
    {
        _factory = factory ?? throw new ArgumentNullException(nameof(factory));
    }

    public async System.Threading.Tasks.Task<(IEnumerable<IngestionSource> video, IEnumerable<IngestionSource> audio)> GetAllAsync()
    {
        var (video, audio) = await _factory.GetAllAsync();
        // Prepend is lazy and places a fresh None source first each time the audio sequence is
        // enumerated; the video list passes through unchanged.
        return (video, audio.Prepend(new NoneAudioIngestionSource()));
    }
}


public static class IIngestionSourceExtensions
{
    public static Device? DeviceOrNullIfNoneAudio(this IngestionSource source)
        => source is NoneAudioIngestionSource ? null : source?.Device;
}
