using OpenTK;
using OpenTK.Audio;
using OpenTK.Audio.OpenAL;
using Pelberia.VideoPlayer.FFME;
using Pelberia.VideoPlayer.FFME.Primitives;
using Pelberia.VideoPlayer.FFME.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Pelberia.VideoPlayer.Audio.OpenAL
{
    /// <summary>
    /// Provides an audio renderer that sends an audio signal to the OpenAL audio driver.
    /// </summary>
    public class AudioRendererOpenAL : IMediaRenderer, IDisposable
    {
        private static object _globalLock = new object();

        public bool KeepAlive => true;

        private int[] AudioBuffers; // the buffers OpenAL will track
        private Dictionary<int, bool> Queued;
        private bool _initialized = false;
        private byte[] _buffer = null;
        private bool _disposed = false;

        private IntPtr AudioDevice = IntPtr.Zero;
        private ContextHandle AudioContext = ContextHandle.Zero;
        private int AudioSource = -1;

        // 1 packet = 2 channels of 16-bit samples = 4 bytes
        private int _bytesPerPacket = 0;
        private double _sampleRate = 0;
        private double _bytesPerSecond = 0;
        private int _bytesPerSample = 0;

        private CircularBuffer _audioBuffer = new CircularBuffer(1024 * 1024 * 8); // buffer to be played back on the Audio pin.
        private object _lock = new object();

        // variables for the Speed ratio
        private double _minSpeedForAudio = 0;
        private double _maxSpeedForAudio = 8.00;

        private double _speedRatio = 0;

        // mute/volume/balance
        private bool _isMuted = false;
        private double _volume = 1.0;
        private double _balance = 0.0;
        private double _leftVolume = 1.0;
        private double _rightVolume = 1.0;

        private int _syncThresholdMs = 50;
        private Timer _renderTimer = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioRendererOpenAL" /> class.
        /// </summary>
        /// <param name="mediaEngine">The media engine.</param>
        public AudioRendererOpenAL(MediaEngine mediaEngine)
        {
            MediaCore = mediaEngine;
        }

        /// <summary>
        /// Gets the media element associated with this audio renderer.
        /// </summary>
        public MediaEngine MediaCore { get; }

        /// <summary>
        /// Returns the OpenAL format on the basis of channels and bits
        /// </summary>
        /// <param name="channels">The channels.</param>
        /// <param name="bits">The bits.</param>
        public static ALFormat GetSoundFormat(int channels, int bits)
        {
            switch (channels)
            {
                case 1:
                    return bits == 8 ? ALFormat.Mono8 : ALFormat.Mono16;
                case 2:
                    return bits == 8 ? ALFormat.Stereo8 : ALFormat.Stereo16;
                default:
                    throw new NotSupportedException("The specified sound format is not supported.");
            }
        }

        /// <summary>
        /// Initializes the variables required for playback
        /// This is called when the block is first allocated
        /// </summary>
        /// <param name="block">The audio block.</param>
        private void Initialize(AudioBlock block)
        {
            lock (_lock)
            {
                lock (_globalLock)
                {
                    if (_disposed)
                        return;

                    AudioDevice = OpenTK.Audio.OpenAL.Alc.OpenDevice(null);
                    AudioContext = OpenTK.Audio.OpenAL.Alc.CreateContext(AudioDevice, (int[])null);
                    OpenTK.Audio.OpenAL.Alc.MakeContextCurrent(AudioContext);
                    AudioBuffers = new int[2];
                    for (int i = 0; i < 2; i++)
                    {
                        AL.GenBuffer(out uint buffer);
                        AudioBuffers[i] = (int)buffer;
                    }
                    Queued = AudioBuffers.ToDictionary(x => x, x => false);

                    // Create our source, audio object
                    AL.GenSource(out uint source);
                    AudioSource = (int)source;

                    // 2 bytes per 16-bit sample times the channel count; for stereo that is 4
                    // bytes per packet, and at 44100 Hz it gives 176400 bytes per second.
                    _bytesPerPacket = 2 * block.ChannelCount;
                    _sampleRate = block.SampleRate; // number of samples captured in 1 second
                    _bytesPerSecond = _sampleRate * _bytesPerPacket; // In 1 second: bytes taken per sample * number of samples captured in 1 second
                    _bytesPerSample = 2; // Bytes in an single audio sample
                    // The timer starts only after OpenAL is ready; it refills the queue every 15
                    // ms on a thread-pool thread, so all shared state is guarded by _lock.
                    _renderTimer = new Timer(renderTimer_Tick, null, 15, 15);
                    _initialized = true;
                }
            }
        }

        private void renderTimer_Tick(object state)
        {
            HandleInputData();
        }

        /// <summary>
        /// Called when the renderer needs to know the speed ratio, minimum speed ratio to play audio, and maximum speed ratio to play audio
        /// </summary>
        private void GetSpeeds()
        {
            // The rendering clock's ratio is preferred, then the engine's; a result of 0 means no
            // sound is played.
            _speedRatio = MediaCore?.RenderingClock?.SpeedRatio ?? MediaCore?.SpeedRatio ?? 0;

            var minSpeed = MediaCore?.MinSpeedForAudio ?? 0;
            if (minSpeed < 0)
                minSpeed = 0;
            _minSpeedForAudio = minSpeed;

            // Speed is capped at 8.0, in step with the size of the scratch buffer used for
            // slow-down and speed-up reads.
            var maxSpeed = MediaCore?.MaxSpeedForAudio ?? 8.00;
            if (maxSpeed > 8.00)
                maxSpeed = 8.00;
            _maxSpeedForAudio = maxSpeed;
        }

        /// <summary>
        /// Called when it is time to place audio in the audio buffer
        /// </summary>
        /// <param name="mediaBlock">The audio block.</param>
        /// <param name="clockPosition">The clock position.</param>
        public bool Render(MediaBlock mediaBlock, TimeSpan clockPosition)
        {
            lock (_lock)
            {
                // Make sure the audio renderer is stopped
                if (MediaCore.IsSeeking || _disposed)
                    return false;

                _isMuted = MediaCore.IsMuted;
                _volume = MediaCore.Volume;
                _balance = MediaCore.Balance;
                // Balance takes away from the opposite side only. For example, balance 0.25 at
                // volume 0.8 gives left 0.75 * 0.8 = 0.6 and right 0.8.
                _leftVolume = (_balance > 0 ? (1.0 - _balance) : 1.0) * _volume;
                _rightVolume = (_balance < 0 ? (1.0 + _balance) : 1.0) * _volume;

                // Make sure we have an audio buffer reading to use
                // Position the read index so data is read now
                if (_audioBuffer == null)
                    return false;

                // Get the audio block
                var block = mediaBlock as AudioBlock;
                if (block == null)
                    return false;

                // set the buffer if we need to (first time)
                // or if the block changes
                if (!_initialized)
                {
                    try
                    {
                        lock (block.BlockRenderingLock)
                        {
                            if (block.Buffer != IntPtr.Zero)
                            {
                                Initialize(block);
                            }
                            else
                            {
                                // With no data there is nothing to take a format from, so
                                // rendering is refused and initialisation is tried again on the
                                // next call.
                                return false;
                            }
                        }
                    }
                    catch
                    {
                        // ignore
                    }
                }
                // Pass audio bytes to the buffer
                var blocks = MediaCore.Blocks[MediaType.Audio];

                // Blocks are copied from this one onward until the circular buffer is 80% full; a
                // block whose start time is not after the last written tag is skipped, so the same
                // block is never written twice.
                while (block is AudioBlock)
                {
                    if (_audioBuffer.WriteTag < block.StartTime)
                    {
                        try
                        {
                            lock (block.BlockRenderingLock)
                            {
                                if (block.Buffer != IntPtr.Zero)
                                {
                                    _audioBuffer.Write(
                                        block.Buffer,
                                        block.BufferLength,
                                        block.StartTime, true);
                                }
                            }
                        }
                        catch
                        {
                            // ignore
                        }
                    }

                    // In live preview only the given block is written, so no more than one block
                    // is queued ahead.
                    if (_audioBuffer.CapacityPercent >= 0.80 || MediaCore.IsLivePreviewActive)
                        break;

                    block = blocks.Next(block) as AudioBlock;
                }

                return true;
            }
        }

        /// <summary>
        /// called every 15ms to check if there's any audio that needs to be written to the audio card buffers
        /// </summary>
        private void HandleInputData()
        {
            lock (_lock)
            {
                if (_disposed)
                    return;


                int availableBuffer = -1;
                lock (_globalLock)
                {
                    // Another renderer may have made its own context current since the last tick,
                    // so this one is selected again before any source or buffer query.
                    OpenTK.Audio.OpenAL.Alc.MakeContextCurrent(AudioContext);
                    int iBuffersProcessed = -1;
                    AL.GetSource(AudioSource, ALGetSourcei.BuffersProcessed, out iBuffersProcessed);

                    AL.GetError();

                    // Every buffer OpenAL has finished playing is unqueued and marked free;
                    // without this the two buffers would stay marked as queued and no more audio
                    // would ever be written.
                    for (int i = 0; i < iBuffersProcessed; i++)
                    {

                        int buffer = -1;
                        AL.SourceUnqueueBuffers(AudioSource, 1, ref buffer);
                        Queued[buffer] = false;
                    }

                    // With two buffers, the last free one found wins; if both are still queued,
                    // nothing is read this tick, which keeps at most two buffers ahead of the
                    // device.
                    for (int i = 0; i < AudioBuffers.Length; i++)
                    {
                        if (!Queued[AudioBuffers[i]]) { availableBuffer = AudioBuffers[i]; }
                    }
                }
                if (availableBuffer == -1) { return; }

                GetSpeeds();
                int minBytes = 512;
                int maxBytes = 2048;

                // The count is in packets, clamped to 512..2048, then turned back into bytes. For
                // stereo at 4 bytes per packet this gives 2048 to 8192 bytes, about 46 to 186 ms
                // at 44100 Hz.
                int _totalForFrame = _audioBuffer.ReadableCount / _bytesPerPacket;
                if (_totalForFrame < minBytes) _totalForFrame = minBytes;
                if (_totalForFrame > maxBytes) _totalForFrame = maxBytes;

                int totalBytes = _totalForFrame * _bytesPerPacket;

                //Let's handle live preview here
                bool _playingLivePreview = MediaCore.IsLivePreviewActive && !String.IsNullOrEmpty(MediaCore.AudioLivePreviewDefinition);

                // Nothing is queued until a whole chunk is buffered, so a short read never reaches
                // OpenAL.
                if (_audioBuffer.ReadableCount < totalBytes) { return; }

                //Don't queue audio if..
                //- This instance is disposed
                //- This instance is playing live
                if (!_playingLivePreview)
                {
                    // When sound must not be heard (stopped, closing, reversed or outside the
                    // min..max speed range), the buffered data is thrown away rather than left to
                    // play late once audio resumes.
                    if (!MediaCore.IsOpen
                        || !MediaCore.IsPlaying
                        || MediaCore.IsClosing
                        || _speedRatio <= 0                 // We don't play reversed audio
                        || _speedRatio < _minSpeedForAudio  // if playback is !between! min and max speed for audio, turn off audio (only _maxSpeedForAudio new default is 8.0)
                        || _speedRatio > _maxSpeedForAudio
                        || !MediaCore.HasAudio)
                    {
                        // No reads, simply seek.
                        Seek();
                        return;
                    }
                }

                //get the position of the _audioBuffer
                var audioBufferPosition = AudioProcessing.ReadPosition(_audioBuffer, _bytesPerSecond);

                //compare the position (time) of the try clock vs the buffer time
                TimeSpan deltaTime = TimeSpan.FromTicks(MediaCore.RealTimeClockPosition.Ticks - audioBufferPosition.Ticks);

                //if we are more than the video frame time (+?), speed up _audioBuffer consumption until we are at time (basically same or slightly ahead)
                //if we are less than the video frame time (-?), skip ahead in _audioBuffer until we are at time (basically same or slightly ahead)
                if (!MediaCore.IsLivePreviewActive && MediaCore.HasVideo)
                {
                    // Synchronize may drop or hold data to bring the read position near the
                    // real-time clock; the readable count is checked again because skipping ahead
                    // can leave less than one chunk.
                    if (!AudioProcessing.Synchronize(MediaCore, totalBytes, _bytesPerPacket, _bytesPerSecond, deltaTime, _syncThresholdMs, _audioBuffer) || _audioBuffer.ReadableCount < totalBytes)
                    {
                        return;
                    }
                }

                /*
                * Read audio samples in a variable playback-rate scenario.
                */
                if (_buffer == null || _buffer.Length < (totalBytes) * 8)
                {
                    _buffer = new byte[totalBytes * (int)Math.Ceiling((double)8)];
                }



                // Live preview always reads at normal rate, whatever the speed ratio.
                if (_speedRatio < 1.0 && !MediaCore.IsLivePreviewActive)
                {
                    AudioProcessing.ReadAndSlowDown(
                        totalBytes,
                        _audioBuffer,
                        _bytesPerPacket,
                        _speedRatio,
                        _buffer);
                }
                else if (_speedRatio > 1.0 && !MediaCore.IsLivePreviewActive)
                {
                    if (!AudioProcessing.ReadAndSpeedUp(
                        totalBytes,
                        true,
                        _audioBuffer,
                        _bytesPerPacket,
                        _bytesPerSample,
                        _speedRatio,
                        _buffer))
                    {
                        // If speed-up cannot produce a chunk, the buffered data is cleared so the
                        // next block starts fresh.
                        Seek();
                        return;
                    }
                }
                else
                {
                    // For normal playback speed, we read all the samples normally
                    _audioBuffer.Read(totalBytes, _buffer, 0);
                }

                // Set the volume of the audio
                AudioProcessing.ApplyVolumeAndBalance(
                    _buffer,
                    0,
                    totalBytes,
                    _isMuted,
                    _leftVolume,
                    _rightVolume,
                    _bytesPerSample,
                    _buffer);

                lock (_globalLock)
                {
                    WriteAudio(_buffer, totalBytes, availableBuffer);
                }
            }
        }

        public bool WriteAudio(byte[] buf, int len, int bufTouse)
        {
            OpenTK.Audio.OpenAL.Alc.MakeContextCurrent(AudioContext);
            if (bufTouse == -1) { return false; }
            // Data is always sent as 16-bit stereo, whatever ChannelCount was, and at the sample
            // rate captured from the first block.
            AL.BufferData(bufTouse, AudioRendererOpenAL.GetSoundFormat(2, 16), buf, len, (int)_sampleRate);
            AL.GetError();
            Queued[bufTouse] = true;
            AL.SourceQueueBuffer(AudioSource, bufTouse);

            // A source that ran dry stops on its own, so it is restarted whenever it is not
            // playing after a buffer is queued.
            ALSourceState alSourceState = AL.GetSourceState(AudioSource);
            if (alSourceState != ALSourceState.Playing)
            {
                AL.SourcePlay(AudioSource);
            }

            AL.GetError();
            return true;
        }

        /// <summary>
        /// Zerors the specified memory.
        /// </summary>
        /// <param name="ptr">The pointer.</param>
        /// <param name="length">The length.</param>
        private unsafe void Zero(IntPtr ptr, int length)
        {
            var raw = (byte*)ptr;
            for (int i = 0; i < length; i++)
                raw[i] = 0;
        }

        /// <summary>
        /// called when it's time to seek (probably when changing playback position)
        /// </summary>
        public void Seek()
        {
            lock (_lock)
            {
                if (_disposed)
                    return;
                _audioBuffer.Clear();
            }
        }

        public void WaitForReadyState()
        {
        }

        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// called when it's time to clear the audio playback buffer
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                if (_disposed)
                    return;
                _audioBuffer.Clear();
            }
        }

        public void Update(TimeSpan clockPosition)
        {
            // nothing
        }

        /// <summary>
        /// called when the video player is closing and disposing
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Disposes the OpenAL resources
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                lock (_globalLock)
                {
                    // Both locks are held so that a timer tick or a render call cannot touch
                    // OpenAL objects while they are being deleted; the flag makes later calls
                    // return at once.
                    if (_disposed)
                        return;
                    _disposed = true;
                    // The timer is disposed first so that no new tick starts after the OpenAL
                    // objects are gone.
                    _renderTimer?.Dispose();

                    MediaCore.Log(MediaLogMessageType.Debug, $"AudioRendererOpenAL: Disposing.");
                    if (AudioContext != ContextHandle.Zero)
                    {
                        OpenTK.Audio.OpenAL.Alc.MakeContextCurrent(AudioContext);
                    }
                    if (AudioSource != -1)
                    {
                        AL.SourceStop(AudioSource);
                        AL.DeleteSource(AudioSource);
                    }
                    if (AudioBuffers != null)
                    {
                        AL.DeleteBuffers(AudioBuffers);
                    }
                    if (AudioContext != ContextHandle.Zero)
                    {
                        OpenTK.Audio.OpenAL.Alc.MakeContextCurrent(ContextHandle.Zero);
                        OpenTK.Audio.OpenAL.Alc.DestroyContext(AudioContext);
                    }
                    if (AudioDevice != IntPtr.Zero)
                    {
                        OpenTK.Audio.OpenAL.Alc.CloseDevice(AudioDevice);
                    }
                    _audioBuffer?.Dispose();
                }
            }
        }
    }
}
