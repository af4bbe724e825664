using System;
using System.IO;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// Plays a video file on the app's clock: the length is read from the file's MP4 header (its
    /// movie header's duration and time scale), the time runs while playing and stops (or loops)
    /// at the end. No frames are decoded.
    /// </summary>
    public class FileVideoController : AbstractVideoController
    {
        private double _length;
        private double _time;
        private bool _playing;
        private bool _preparing;
        private bool _seeking;

        public override bool IsPlaying => _playing;
        public override double CurrentTimeInSeconds => _time;
        public override double LengthInSeconds => _length;

        /// <summary>Reads the video's length; preparing completes on the next frame.</summary>
        public override void Prepare()
        {
            IsPrepared = false;
            var path = URL?.StartsWith("file://") == true ? URL.Substring("file://".Length) : URL;
            _length = File.Exists(path) ? ReadMp4Duration(path) : 0;
            _time = 0;
            _preparing = true;
        }

        public override void Play()
        {
            if (!IsPrepared && !_preparing)
            {
                Prepare();
            }
            _playing = true;
        }

        public override void Pause()
        {
            _playing = false;
        }

        public override void SetTime(double seconds)
        {
            _time = Math.Clamp(seconds, 0, _length);
            _seeking = true;
        }

        public override void Unload()
        {
            _playing = false;
            IsPrepared = false;
            _time = 0;
        }

        private void Update()
        {
            if (_preparing)
            {
                _preparing = false;
                RaisePrepareCompleted();
            }
            if (_seeking)
            {
                _seeking = false;
                RaiseSeekCompleted();
            }
            if (!_playing)
            {
                return;
            }
            _time += Time.deltaTime;
            if (_time >= _length)
            {
                if (LoopState && _length > 0)
                {
                    _time %= _length;
                }
                else
                {
                    _time = _length;
                    _playing = false;
                }
            }
        }

        /// <summary>The duration in the "mvhd" box of an MP4 file, in seconds; 0 when there is none.</summary>
        public static double ReadMp4Duration(string path)
        {
            var data = File.ReadAllBytes(path);
            for (var i = 4; i + 32 < data.Length; i++)
            {
                if (data[i] != 'm' || data[i + 1] != 'v' || data[i + 2] != 'h' || data[i + 3] != 'd')
                {
                    continue;
                }
                var version = data[i + 4];
                if (version == 1)
                {
                    var timeScale = ReadUInt32(data, i + 24);
                    var duration = ((ulong)ReadUInt32(data, i + 28) << 32) | ReadUInt32(data, i + 32);
                    return timeScale == 0 ? 0 : (double)duration / timeScale;
                }
                var scale = ReadUInt32(data, i + 16);
                return scale == 0 ? 0 : (double)ReadUInt32(data, i + 20) / scale;
            }
            return 0;
        }

        private static uint ReadUInt32(byte[] data, int offset) =>
            (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
    }
}
