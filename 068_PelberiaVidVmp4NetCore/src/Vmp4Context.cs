/*
 * Builds the leading part of a progressive MP4 file: the ftyp box, a moov box with one video track
 * and an optional audio track, and the mdat box header. It does this for frames supplied by a
 * video slice and an optional audio slice. The constructor copies every frame into one pooled span
 * in the order Interleave yields them, then counts key frames and timestamp runs. From those it
 * computes the exact header size and the absolute file offset of every frame, switching to 64-bit
 * chunk offsets when the total would exceed uint.MaxValue. WriteMoov then serializes the boxes
 * through nested Write*Atom calls, and each sample table walks the same shared Frames span,
 * filtering it by IsVideo. The instance owns the rented frame buffer, so it must be disposed, and
 * Frames and WriteMoov must not be used after that.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;
using Pelberia.Vid.Vmp4Net.Core.Internal;
using Pelberia.Vid.Vmp4Net.Core.Utils;

namespace Pelberia.Vid.Vmp4Net.Core;

public sealed class Vmp4Context : IDisposable
{
    /// <summary>
    /// Written as the average bit rate in the esds decoder config; the maximum bit rate is written
    /// there as a fixed 128000.
    /// </summary>
    private const int DefaultAudioBitRate = 64000;
    /// <summary>
    /// Timescale of the movie header: mvhd declares 1000 ticks per second, and the mvhd and tkhd
    /// durations are passed through Rescale.ToMillis to match it. The media headers use each
    /// track's own timescale instead.
    /// </summary>
    private const int MovTimescale = 1000;
    /// <summary>
    /// Fixed byte counts that MoovSize starts from, before the avcC, audio config, per-frame and
    /// per-stts-entry bytes are added. MoovAudioSizeBase is added only when an audio track is
    /// written, and WriteMoov throws if the written total drifts from the sum.
    /// </summary>
    private const int MoovSizeBase = 631;
    private const int MoovAudioSizeBase = 8 + 245 + 189;

    /// <summary>
    /// Rented from the shared pool, so its Memory may be longer than FramesCount; Frames slices it
    /// down to the filled part, and Dispose returns it.
    /// </summary>
    private readonly IMemoryOwner<Mp4Frame> _frames;

    private readonly byte[] _videoExtraData;
    private readonly int _videoWidth;
    private readonly int _videoHeight;
    private readonly long _videoDuration;
    /// <summary>
    /// Either the slice's own delta or, when that is below 1, a value derived from the duration in
    /// the constructor.
    /// </summary>
    private readonly long _videoTsDelta;
    private readonly long _videoTimescale;
    private readonly int _videoFramesCount;
    private readonly int _videoKeyFramesCount;

    private readonly bool _hasAudio;
    private readonly long _audioDuration;
    private readonly long _audioTimescale;
    private readonly int _audioChannels;
    private readonly int _audioSampleRate;
    private readonly int _audioSampleSize;
    private readonly byte[] _audioExtraData = Array.Empty<byte>();
    private readonly int _audioFramesCount;
    
    /// <summary>
    /// Fixed in the constructor so that MoovSize can include 8 bytes per entry; WriteSttsAtom
    /// throws if the video entries it writes differ from this count.
    /// </summary>
    private readonly int _audioSttsEntriesCount;
    private readonly int _videoSttsEntriesCount;

    /// <summary>
    /// Set when header plus frame bytes would exceed uint.MaxValue. It switches chunk offsets to
    /// 64-bit co64 entries, and MoovSize already includes their extra 4 bytes each.
    /// </summary>
    private readonly bool _useCo64;

    public int FramesCount { get; }
    public Memory<Mp4Frame> Frames => _frames.Memory.Slice(0, FramesCount);
    /// <summary>
    /// Byte count of everything WriteMoov emits (ftyp, moov and the mdat header), which is also the
    /// file offset where the first frame's data starts.
    /// </summary>
    public int MoovSize { get; }

    /// <summary>
    /// MoovSize plus the Mp4Size of every frame.
    /// </summary>
    public long TotalSize { get; }

    public Vmp4Context(IAudioVariantSlice? audio, IVideoVariantSlice video)
    {
        _videoTimescale = video.Timescale;
        _videoTsDelta = video.TsDelta;
        _videoDuration = video.Duration;
        _videoWidth = video.VideoWidth;
        _videoHeight = video.VideoHeight;
        _videoExtraData = video.ExtraData;
        _videoFramesCount = video.FramesCount;

        // Example: a 9000-tick duration over 10 frames gives 9000 / 9 = 1000 ticks per frame. With
        // one frame or none the division is skipped and the supplied value stays.
        if (_videoTsDelta < 1 && video.FramesCount > 1)
        {
            _videoTsDelta = video.Duration / (video.FramesCount - 1);
        }
        
        if (audio != null)
        {
            // _hasAudio, the channel count and the sample rate must be set before
            // GetDefaultAudioExtraData runs. It throws without _hasAudio and builds its two bytes
            // from the other two.
            _hasAudio = true;
            _audioTimescale = audio.Timescale;
            _audioDuration = audio.Duration;
            _audioChannels = audio.Channels;
            _audioSampleRate = audio.SampleRate;
            _audioSampleSize = audio.SampleSize;
            _audioFramesCount = audio.FramesCount;
            var audioExtraData = audio.ExtraData;
            // Null or empty extra data is replaced by a two-byte default, so whenever audio is
            // present _audioExtraData is never empty.
            _audioExtraData = audioExtraData is not { Length: > 0 }
                ? GetDefaultAudioExtraData()
                : audioExtraData;
        }

        FramesCount = (audio?.FramesCount ?? 0) + video.FramesCount;
        // If anything below throws, the catch returns this buffer before rethrowing, because the
        // caller never receives an instance it could dispose.
        _frames = MemoryPool<Mp4Frame>.Shared.Rent(FramesCount);
        try
        {
            long size = 0;
            IEnumerable<Mp4Frame>? audioFrames = audio?.GetMp4Frames();
            audioFrames ??= Enumerable.Empty<Mp4Frame>();
            var span = _frames.Memory.Span;
            int index = 0;
            int pos = 0;
            // Frames land in the span in the order Interleave yields them. The offsets below and
            // every sample table depend on this order, with each track's tables filtering it by
            // IsVideo.
            foreach (var frame in video.GetMp4Frames().Interleave(audioFrames))
            {
                pos++;
                span[index++] = frame;
                size += frame.Mp4Size;
                if (frame.IsVideo && frame.IsKey)
                {
                    _videoKeyFramesCount++;
                }
            }

            // Rejects slices whose enumerations yield a count different from their FramesCount,
            // which would leave the size and the stsz/stco/stts counts inconsistent.
            if (pos != FramesCount)
            {
                throw new Exception($"Frames count mismatch");
            }

            // Audio timing always fits one stts entry, because WriteSttsAtom writes a single run
            // of 1024-tick frames. The video count needs the frames already stored in the span.
            _audioSttsEntriesCount = 1;
            _videoSttsEntriesCount = CountSttsVideoEntries();
            MoovSize = MoovSizeBase;
            MoovSize += (audio is not null) ? MoovAudioSizeBase : 0;
            // The avcC box is counted as WriteAvccAtom writes it (copied, or rebuilt from Annex B
            // start codes); MoovSizeBase holds its 8-byte header and 4 bytes more.
            var avcc = new Mp4BoxWriter(new byte[_videoExtraData.Length + 16]);
            WriteAvccAtom(avcc);
            // Position counts the box header plus payload, and the base already holds 12 of those
            // bytes. Example: a copied 40-byte record leaves Position at 48 and adds 36.
            MoovSize += avcc.Position - 12;
            MoovSize += _audioExtraData.Length;
            // Each video frame costs 4 bytes in stsz and 4 in stco, and each key frame costs 4
            // bytes in stss.
            MoovSize += 8 * video.FramesCount;
            MoovSize += 4 * _videoKeyFramesCount;
            // Precedence makes this (8 * audio?.FramesCount) ?? 0, so no audio adds 0; each audio
            // frame costs 4 bytes in stsz and 4 in stco.
            MoovSize += 8 * audio?.FramesCount ?? 0;
            // Each stts entry is a sample count plus a delta, 8 bytes.
            MoovSize += 8 * (_audioSttsEntriesCount + _videoSttsEntriesCount);
            // Past uint.MaxValue the 32-bit stco entries cannot hold the later frame positions, so
            // every offset entry widens to 8 bytes.
            if (MoovSize + size > uint.MaxValue)
            {
                _useCo64 = true;
                MoovSize += 4 * (_videoFramesCount + _audioFramesCount);
            }
            
            TotalSize = MoovSize + size;
            // Frames are laid out back to back after the mdat header in span order, so each offset
            // is MoovSize plus the sizes of all earlier frames. Example: sizes 100 and 50 with
            // MoovSize 2000 give offsets 2000 and 2100.
            long writePos = MoovSize;
            foreach (ref var frame in Frames.Span)
            {
                frame.Mp4Pos = writePos;
                writePos += frame.Mp4Size;
            }
        }
        catch
        {
            _frames.Dispose();
            throw;
        }
    }

    /// <summary>
    /// The buffer must hold at least MoovSize bytes. The position check ties the serialized size to
    /// the constructor's arithmetic, since any mismatch would shift every stored chunk offset.
    /// </summary>
    public void WriteMoov(Memory<byte> buffer)
    {
        var writer = new Mp4BoxWriter(buffer);
        WriteFtypAtom(writer);
        WriteMoovAtom(writer);
        // Only the mdat header is emitted here; the frame data is expected at the Mp4Pos offsets
        // after it.
        writer.WriteFinalBox(Mp4BoxType.Mdat);
        if (writer.Position != MoovSize)
        {
            throw new Exception($"Writer position does not match Moov size");
        }
    }

    private void WriteFtypAtom(Mp4BoxWriter writer)
    {
        // Eight 32-bit words make up the 32 bytes the first value declares: size, type, major
        // brand, minor version 512, then four compatible brands.
        uint[] values =
        {
            32,
            Mp4BoxWriter.DwordFromChars('f', 't', 'y', 'p'),
            Mp4BoxWriter.DwordFromChars('i', 's', 'o', 'm'),
            512,
            Mp4BoxWriter.DwordFromChars('i', 's', 'o', 'm'),
            Mp4BoxWriter.DwordFromChars('i', 's', 'o', '2'),
            Mp4BoxWriter.DwordFromChars('a', 'v', 'c', '1'),
            Mp4BoxWriter.DwordFromChars('m', 'p', '4', '1')
        };
        for (int i = 0; i < values.Length; i++)
        {
            writer.WriteField32(values[i]);
        }
    }

    private void WriteMoovAtom(Mp4BoxWriter writer)
    {
        // The using scope brackets the box, so the boxes written inside it become its children.
        using (writer.WriteBox(Mp4BoxType.Moov))
        {
            WriteMvhdAtom(writer);
            // Video is always track 1 and audio, when present, track 2, matching the ids in tkhd
            // and the next id 3 in mvhd.
            WriteTrakAtom(writer, true);
            if (_hasAudio)
            {
                WriteTrakAtom(writer, false);
            }
        }
    }

    private void WriteMvhdAtom(Mp4BoxWriter writer)
    {
        using (writer.WriteBox(Mp4BoxType.Mvhd))
        {                                                                                         
            writer.WriteField32(0); // version and flags 
            writer.WriteField32(0x00000000); // creation time 
            writer.WriteField32(0x00000000); // modification time
            writer.WriteField32(MovTimescale); // timescale
            writer.WriteField32((uint) Rescale.ToMillis(_videoDuration, _videoTimescale)); // duration
            writer.WriteField32(0x00010000); // rate 1.0
            writer.WriteField16(0x0100); // volume 1.0
            writer.WriteField16(0); // unknown
            writer.WriteField32(0); // unknown
            writer.WriteField32(0); // unknown

            // Matrix
            writer.WriteField32(0x00010000);   
            writer.WriteField32(0);   
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0x00010000);   
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0x40000000);

            // Six zero pre-defined words follow the matrix.
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);

            writer.WriteField32(3); // next stream id
        }
    }

    private void WriteTrakAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Trak))
        {
            WriteTkhdAtom(writer, isVideo);
            WriteMdiaAtom(writer, isVideo);
        }
    }

    private void WriteTkhdAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Tkhd))
        {
            // Flags 3 mark the track as enabled and used in the movie.
            writer.WriteField32(3); // version and flags
            writer.WriteField32(0x00000000); // creation time 
            writer.WriteField32(0x00000000); // modification time
            if (isVideo)
            {
                writer.WriteField32(1); // stream_id
                writer.WriteField32(0);
                writer.WriteField32((uint) Rescale.ToMillis(_videoDuration, _videoTimescale));
            }
            else
            {
                writer.WriteField32(2); // stream_id
                writer.WriteField32(0);
                writer.WriteField32((uint) Rescale.ToMillis(_audioDuration, _audioTimescale));
            }

            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField16(0); // unknown
            // Alternate group 0 for video and 1 for audio, then volume 0 for video and 1.0 in 8.8
            // fixed point for audio.
            writer.WriteField16((ushort) (isVideo ? 0 : 1)); // Sound
            writer.WriteField16((ushort) (isVideo ? 0 : 0x0100)); // volume
            writer.WriteField16(0);

            // Matrix
            writer.WriteField32(0x00010000);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0x00010000);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0x40000000);

            // Width and height as 16.16 fixed point, so 1920 becomes 0x07800000; audio tracks
            // carry 0.
            writer.WriteField32((uint)(isVideo ? _videoWidth * 0x10000 : 0));
            writer.WriteField32((uint)(isVideo ? _videoHeight * 0x10000 : 0));
        }
    }

    private void WriteMdiaAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Mdia))
        {
            WriteMdhdAtom(writer, isVideo);
            WriteHdlrAtom(writer, isVideo);
            WriteMinfAtom(writer, isVideo);
        }
    }

    private void WriteMdhdAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Mdhd))
        {                                          
            // Version 0, so the times and the duration are 32-bit fields.
            writer.WriteField32(0);
            writer.WriteField32(0x00000000); // creation time
            writer.WriteField32(0x00000000);
            if (isVideo)
            {
                // Video keeps its source timescale and raw duration, so its stts deltas are in
                // those units too.
                writer.WriteField32((uint)_videoTimescale);
                writer.WriteField32((uint)_videoDuration);
            }
            else
            {
                // Audio uses the sample rate as its timescale, which matches the 1024-tick stts
                // delta; the duration is rescaled into it.
                writer.WriteField32((uint) _audioSampleRate);
                writer.WriteField32((uint) Rescale.ToDurationWithSampleRate(_audioDuration, _audioTimescale, _audioSampleRate));
            }

            writer.WriteField16(0x55c4); // language = 0x55c4; // und (undetermined)
            writer.WriteField16(0x0000); // Pre-defined = 0
        }
    }

    private void WriteHdlrAtom(Mp4BoxWriter writer, bool isVideo)
    {
        // Both variants are a fixed 45 bytes: eleven words (44 bytes) plus the trailing zero byte.
        // They are therefore written raw instead of through WriteBox.
        if (isVideo)
        {
            uint[] values =
            {
                45,
                Mp4BoxWriter.DwordFromChars('h', 'd', 'l', 'r'), // hdlr
                0, // version/flag
                0, // predefined
                Mp4BoxWriter.DwordFromChars('v', 'i', 'd', 'e'), // handler_type: eight_byte
                0,
                0,
                0,
                Mp4BoxWriter.DwordFromChars('V', 'i', 'd', 'e'),
                Mp4BoxWriter.DwordFromChars('o', 'H', 'a', 'n'),
                Mp4BoxWriter.DwordFromChars('d', 'l', 'e', 'r')
            };
            foreach (var value in values)
            {
                writer.WriteField32(value);
            }
        }
        else
        {
            uint[] values =
            {
                45,
                Mp4BoxWriter.DwordFromChars('h', 'd', 'l', 'r'),// hdlr
                0, // version 0 + flags
                0, //component_type: should be mhlr
                Mp4BoxWriter.DwordFromChars('s', 'o', 'u', 'n'),
                0, //component_subtype
                0, //component_manufacturer
                0, //component flags
                Mp4BoxWriter.DwordFromChars('S', 'o', 'u', 'n'),  // component_name
                Mp4BoxWriter.DwordFromChars('d', 'H', 'a', 'n'),
                Mp4BoxWriter.DwordFromChars('d', 'l', 'e', 'r'),
            };
            foreach (var value in values)
            {
                writer.WriteField32(value);
            }
        }

        // Terminates the 12-byte name in both variants and brings the box to its declared 45
        // bytes.
        writer.WriteField8(0); // Zero terminator
    }                                  

    private void WriteMinfAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Minf))
        {
            if (isVideo)
            {
                WriteVmhdAtom(writer);
            }
            else
            {
                WriteSmhdAtom(writer);
            }

            WriteDinfAtom(writer);
            WriteStblAtom(writer, isVideo);
        }
    }

    private void WriteVmhdAtom(Mp4BoxWriter writer)
    {
        // Ten 16-bit values fill the declared 20 bytes: size, type, version 0 with flags 1,
        // graphics mode 0, and three zero opcolor values.
        ushort[] values =
        {
            0,
            20,
            0x766d, //"vm"
            0x6864, //"hd"
            0, //field[2] // The Vmhd contains version 0 and flags 0x000001 (3 bytes).
            1, //mode 
            0, //opcolor
            0,
            0,
            0 //opcolor
        };

        for (int i = 0; i < values.Length; i++)
        {
            writer.WriteField16(values[i]);
        }
    }

    private void WriteSmhdAtom(Mp4BoxWriter writer)
    {
        // Eight 16-bit values fill the declared 16 bytes: size, type, version and flags, balance
        // 0, and a reserved field.
        ushort[] values =
        {
            0,
            16,
            0x736d, //"sm"
            0x6864, //"hd"
            0, //field[2]	The Smhd contains version 0 and flags 0 (3bytes)
            0,
            0, //reserved
            0  //reserved
        };

        for (int i = 0; i < values.Length; i++)
        {
            writer.WriteField16(values[i]);
        }
    }

    private void WriteDinfAtom(Mp4BoxWriter writer)
    {
        // Nested fixed boxes: a 36-byte dinf holding a 28-byte dref with one 12-byte url entry,
        // whose flag 1 marks the media as being in this same file.
        uint[] values =
        {
            36,
            Mp4BoxWriter.DwordFromChars('d', 'i', 'n', 'f'),
            28,
            Mp4BoxWriter.DwordFromChars('d', 'r', 'e', 'f'),
            0,
            1, //Numer entries
            12,
            Mp4BoxWriter.DwordFromChars('u', 'r', 'l', ' '), //url
            1
        };
        for (int i = 0; i < values.Length; i++)
        {
            writer.WriteField32(values[i]);
        }
    }

    private void WriteStblAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Stbl))
        {
            WriteStsdAtom(writer, isVideo);
            WriteSttsAtom(writer, isVideo);
            // stss is written only for the video track; without it, every audio sample counts as a
            // sync sample.
            if (isVideo)
            {
                WriteStssAtom(writer);
            }
            WriteStscAtom(writer);
            WriteStszAtom(writer, isVideo);
            WriteStcoAtom(writer, isVideo);
        }
    }

    private void WriteStsdAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Stsd))
        {
            writer.WriteField32(0); // version, flags
            // One sample entry, avc1 or mp4a, which stsc refers to as sample description index 1.
            writer.WriteField32(1); // entries

            if (isVideo)
            {
                WriteAvc1Atom(writer);
            }
            else
            {
                WriteMp4AAtom(writer);
            }
        }
    }

    private void WriteAvc1Atom(Mp4BoxWriter writer)
    {
        using (writer.WriteBox(Mp4BoxType.Avc1))
        {
            // These 8 bytes are 6 reserved bytes and data_reference_index 1; the next 16 bytes are
            // pre-defined and reserved zeros.
            writer.WriteField32(0);// version and flags
            writer.WriteField16(0); // reserved
            writer.WriteField16(1); // data_reference
            writer.WriteField32(0); // version and flags
            writer.WriteField32(0); // QuickTime.Encoder's IdR1
            writer.WriteField32(0); // Temporal Quality
            writer.WriteField32(0); // Spatial Quality

            writer.WriteField16((ushort) _videoWidth);
            writer.WriteField16((ushort) _videoHeight);

            // 72 dpi in 16.16 fixed point.
            writer.WriteField32(0x00480000);// Horizontal resolution
            writer.WriteField32(0x00480000);// Vertical resolution
            writer.WriteField32(0);// Data Size
            writer.WriteField16(1); // Frame Count
            // Eight zero words form the 32-byte compressor name field.
            writer.WriteField32(0); // Compressor name
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            writer.WriteField32(0);
            // Depth 24, followed by pre-defined -1 written as 0xFFFF.
            writer.WriteField16(0x18);// depth
            writer.WriteField16(65535); //reserved

            WriteAvccAtom(writer);
            WritePaspAtom(writer);
        }
    }

    /// <summary>
    /// Returns the start-code length at pos: 3 for 00 00 01, 4 for 00 00 00 01, else 0. A 4-byte
    /// code fails the 3-byte test first because its third byte is 0. It reads up to pos + 3, which
    /// WriteAvccAtom's loop bound keeps inside the array.
    /// </summary>
    private static int IsNalHeader(ReadOnlySpan<byte> data, int pos)
    {
        if (data[pos] == 0 && data[pos + 1] == 0 && data[pos + 2] == 1)
        {
            return 3;
        }

        if (data[pos] == 0 && data[pos + 1] == 0 && data[pos + 2] == 0 && data[pos + 3] == 1)
        {
            return 4;
        }

        return 0;
    }

    /// <summary>
    /// Copies extra data that already is an avcC record (first byte 1), or rebuilds one from Annex
    /// B data holding one SPS followed by one PPS that runs to the end. The constructor also runs
    /// it into a scratch buffer to measure it, so both runs must write the same bytes.
    /// </summary>
    private void WriteAvccAtom(Mp4BoxWriter writer)
    {
        using (writer.WriteBox(Mp4BoxType.AvcC))
        {
            int spsPos = -1, spsStart = -1, ppsPos = -1, naluLength = 0;
            if (_videoExtraData == null)
            {
                throw new NullReferenceException("VideoExtraData is null");
            }

            if (1 == _videoExtraData[0]) //avcc sequence
            {
                writer.WriteBytes(_videoExtraData.AsSpan());
                return;
            }

            // After each start code, i moves onto the NAL header byte, whose low 5 bits give the
            // type; naluLength totals the start-code bytes seen.
            for (var i = 0; i < _videoExtraData.Length - 4; i++)
            {
                var j = IsNalHeader(_videoExtraData, i);
                if (j > 0)
                {
                    i += j;
                    naluLength += j;
                    if ((_videoExtraData[i] & 0x1f) == 7)
                    {
                        spsPos = i;
                        spsStart = i;
                    }

                    if ((_videoExtraData[i] & 0x1f) == 8)
                    {
                        // Turns spsPos from the SPS start into the SPS length. Example: 00 00 00
                        // 01, 10 SPS bytes, 00 00 00 01, 4 PPS bytes puts the SPS at 4 and the PPS
                        // at 18, giving 18 - 4 - 4 = 10.
                        spsPos = i - spsPos - j;
                        ppsPos = i;
                    }
                }
            }

            // Everything that is neither SPS nor start code is taken as PPS; for the 22-byte
            // example this gives 22 - 10 - 8 = 4.
            var ppsSize = _videoExtraData.Length - spsPos - naluLength;

            var spsData = _videoExtraData.AsSpan(spsStart, spsPos);
            var ppsData = _videoExtraData.AsSpan(ppsPos, ppsSize);

            writer.WriteField8(0x01); //version
            // Profile, compatibility and level are SPS bytes 1 to 3, after its one-byte NAL
            // header.
            writer.WriteField8(spsData[1]); //profile
            writer.WriteField8(spsData[2]); //avc compatibility
            writer.WriteField8(spsData[3]); //profile level
            // A length size of 4 means samples are read with 4-byte NAL length prefixes.
            writer.WriteField8(0xFF);//six bits reserved (111111)  + 2 bit nal size length - 1 (11)
            writer.WriteField8(0xE1); // number of sps (00001)
            writer.WriteField16((ushort) spsPos);
            writer.WriteBytes(spsData);

            writer.WriteField8(0x01); // number of pps
            writer.WriteField16((ushort) ppsSize);
            writer.WriteBytes(ppsData);
        }
    }

    /// <summary>
    /// 16-byte pixel aspect box with spacing 1:1, that is, square pixels.
    /// </summary>
    private void WritePaspAtom(Mp4BoxWriter writer)
    {
        uint[] values =
        {
            16,
            Mp4BoxWriter.DwordFromChars('p', 'a', 's', 'p'),
            1,
            1
        };
        for (int i = 0; i < values.Length; i++)
        {
            writer.WriteField32(values[i]);
        }
    }

    private void WriteMp4AAtom(Mp4BoxWriter writer)
    {
        using (writer.WriteBox(Mp4BoxType.Mp4a))
        {
            // Layout: 6 reserved bytes and data_reference_index 1, 8 reserved bytes, channel
            // count, sample size, 4 zero bytes, then the sample rate as 16.16 with a zero fraction
            // (44100 becomes 0xAC44 then 0).
            writer.WriteField32(0);// version and flags
            writer.WriteField32(1); // ???? it seems to be "1" always.
            writer.WriteField32(0); // reserved
            writer.WriteField32(0); // reserved

            writer.WriteField16((ushort)_audioChannels);

            writer.WriteField16((ushort) _audioSampleSize);

            writer.WriteField32(0);
            writer.WriteField16((ushort) _audioSampleRate);
            writer.WriteField16(0);

            WriteEsdsAtom(writer);
        }
    }

    private void WriteEsdsAtom(Mp4BoxWriter writer)
    {
        using (writer.WriteBox(Mp4BoxType.Esds))
        {
            writer.WriteField32(0);

            int size = 0;
            // Because the constructor defaults empty audio extra data, size is nonzero whenever an
            // audio track is written.
            if (_audioExtraData.Length != 0)
            {
                size = 5 + _audioExtraData.Length;
            }

            // ES descriptor length is 3 bytes of ES_ID and flags, plus the decoder config (5-byte
            // header, 13 bytes, and the DecSpecificInfo of size bytes), plus the SL descriptor
            // (5-byte header plus 1). With 2 bytes of extra data, size is 7 and i is 34.
            int i = 3 + size + 5 + 13 + 5 + 1;

            // ES
            writer.WriteField8(0x03); // TAG_ES_DESCR
            // Each length takes four bytes of 7 bits each, with the high bit set on the first
            // three as a continuation flag, so 34 becomes 80 80 80 22.
            writer.WriteField8((byte) ((i >> 21) | 0x80));
            writer.WriteField8((byte) ((i >> 14) | 0x80));
            writer.WriteField8((byte) ((i >> 7) | 0x80));
            writer.WriteField8((byte) (i & 0x7F));
            writer.WriteField16(2); // ES_ID
            writer.WriteField8(0); // streamPriority=0|URL_Flag=0|OCRstreamFlag=0

            // DEC
            i = 13 + size;
            // The decoder config length is its 13 fixed bytes plus the nested DecSpecificInfo.
            writer.WriteField8(0x04); // TAG_DEC_DESCR
            writer.WriteField8((byte) ((i >> 21) | 0x80));
            writer.WriteField8((byte) ((i >> 14) | 0x80));
            writer.WriteField8((byte) ((i >> 7) | 0x80));
            writer.WriteField8((byte) (i & 0x7F));


            //AAC 0x40
            writer.WriteField8(0x40);


            // upstream=0|reserved=1 // 0x15 5 these values seem to be always the same
            writer.WriteField8(21);

            // Buffer size is a 24-bit field, written as 16 plus 8 zero bits.
            writer.WriteField16(0); // Buffer Size DB
            writer.WriteField8(0);


            writer.WriteField32(128000);// Maximum Bit Rate
            writer.WriteField32(DefaultAudioBitRate);// Average Bit Rate

            if (_audioExtraData.Length != 0)
            {
                // DecSpecificInfo
                i = _audioExtraData.Length;
                // Carries the AudioSpecificConfig bytes, whether supplied or defaulted.
                writer.WriteField8(0x05); // TAG_DEC_SPECIFIC_DESCR
                writer.WriteField8((byte) ((i >> 21) | 0x80));
                writer.WriteField8((byte) ((i >> 14) | 0x80));
                writer.WriteField8((byte) ((i >> 7) | 0x80));
                writer.WriteField8((byte) (i & 0x7F));
                writer.WriteBytes(_audioExtraData);
            }

            // SL
            writer.WriteField8(0x06); // TAG_SL_CONFIG_DESCR
            writer.WriteField32(0x80808001); // this tag has this form "8 0x80 00000001 1 00000010"
            writer.WriteField8(2); // SL
        }
    }

    private void WriteStssAtom(Mp4BoxWriter writer)
    {
        using (writer.WriteBox(Mp4BoxType.Stss))
        {
            writer.WriteField32(0); // version and flags
            writer.WriteField32((uint) _videoKeyFramesCount);
            var span = Frames.Span;
            // Positions are 1-based within the video track only, so video frames K, P, P, K
            // produce 1 and 4 whatever audio is interleaved between them.
            uint trackPos = 0;
            for (int i = 0; i < span.Length; i++)
            {
                if (span[i].IsVideo)
                {
                    trackPos++;
                    if (span[i].IsKey) // key frame
                    {
                        writer.WriteField32(trackPos);
                    }
                }
            }
        }
    }

    private void WriteSttsAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Stts))
        {
            int sttsEntriesCount = isVideo ? _videoSttsEntriesCount : _audioSttsEntriesCount;
            writer.WriteField32(0); // version, flags
            writer.WriteField32((uint) sttsEntriesCount);
            if (!isVideo)
            {
                // audio
                writer.WriteField32((uint) _audioFramesCount); // audio frames
                // The single run gives every audio sample a delta of 1024 ticks in the sample-rate
                // timescale.
                writer.WriteField32(1024); // samples per frame
                return;
            }

            // video
            var videoFramesCount = 0;
            // Run-length encodes the gaps between consecutive video timestamps, flushing a run
            // whenever the gap changes. The last frame has no successor, so it joins the final run
            // with the previous gap. Example: timestamps 0, 40, 80, 100 give (2, 40) then (2, 20).
            var sttsEntriesCalculated = 0;
            long videoPrevTs = long.MinValue;
            long videoPrevTsDiff = long.MinValue;
            uint samplesInChunk = 0;
            var span = Frames.Span;
            for (int i = 0; i < span.Length; i++)
            {
                var frame = span[i];
                if (frame.IsVideo)
                {
                    if (videoPrevTs != long.MinValue)
                    {
                        var tsDiff = frame.Ts - videoPrevTs;
                        // The videoPrevTsDiff guard keeps the first gap from flushing an empty
                        // run.
                        if (tsDiff != videoPrevTsDiff && videoPrevTsDiff != long.MinValue)
                        {
                            sttsEntriesCalculated++;
                            writer.WriteField32(samplesInChunk);
                            writer.WriteField32((uint) videoPrevTsDiff);
                            videoFramesCount += (int) samplesInChunk;

                            samplesInChunk = 1;
                        }
                        else
                        {
                            samplesInChunk++;
                        }

                        videoPrevTsDiff = tsDiff;
                    }

                    videoPrevTs = frame.Ts;
                }
            }

            // Flushes the last run with the final frame counted in it.
            samplesInChunk++;
            sttsEntriesCalculated++;
            writer.WriteField32(samplesInChunk);
            writer.WriteField32((uint)videoPrevTsDiff);
            videoFramesCount += (int)samplesInChunk;

            // These checks tie the written table to the frame count and to CountSttsVideoEntries,
            // whose result already sized this box in MoovSize.
            if (videoFramesCount != _videoFramesCount)
            {
                throw new Exception("Video frames duration entries does not cover all frames");
            }

            if (sttsEntriesCalculated != sttsEntriesCount)
            {
                throw new Exception($"Video frames duration entries does not match calculated count");
            }
        }
    }

    // Calculates how many entries is needed for video frames durations
    private int CountSttsVideoEntries()
    {
        // Must mirror WriteSttsAtom's run detection, returning one more than the number of gap
        // changes to count the final run. The 0, 40, 80, 100 example has one change and yields 2.
        long videoPrevTs = long.MinValue;
        long videoPrevTsDiff = long.MinValue;
        var sttsEntriesCalculated = 0;
        var span = Frames.Span;
        for (int i = 0; i < span.Length; i++)
        {
            var frame = span[i];
            if (!frame.IsVideo) continue;
            if (videoPrevTs != long.MinValue)
            {
                var tsDiff = frame.Ts - videoPrevTs;
                if (tsDiff != videoPrevTsDiff && videoPrevTsDiff != long.MinValue)
                {
                    sttsEntriesCalculated++;
                }

                videoPrevTsDiff = tsDiff;
            }

            videoPrevTs = frame.Ts;
        }

        return sttsEntriesCalculated + 1;
    }

    /// <summary>
    /// the important part of this box is the "Samples per Chunk" field (here "1").
    /// it means that each chunk holds only one sample (frame).
    /// </summary>
    private void WriteStscAtom(Mp4BoxWriter writer)
    {
        using (writer.WriteBox(Mp4BoxType.Stsc))
        {
            // With one sample per chunk, the stco box needs one offset per frame, which is how the
            // constructor sized it.
            writer.WriteField32(0); // version, flags
            writer.WriteField32(1); // entries
            writer.WriteField32(1); // first chunk
            writer.WriteField32(1); // samples per chunk
            writer.WriteField32(1); // sample description index
        }
    }

    private void WriteStszAtom(Mp4BoxWriter writer, bool isVideo)
    {
        using (writer.WriteBox(Mp4BoxType.Stsz))
        {
            writer.WriteField32(0); // version, flags
            // A sample size of 0 means a per-sample table follows: one 32-bit entry for each frame
            // of this track, in span order.
            writer.WriteField32(0); // sample size
            var span = Frames.Span;
            if (isVideo)
            {
                writer.WriteField32((uint) _videoFramesCount); // sample count
                foreach (ref readonly var frame in span)
                {
                    if (!frame.IsVideo) continue;
                    writer.WriteField32((uint)frame.Mp4Size);
                }
                return;
            }

            writer.WriteField32((uint)_audioFramesCount); // sample count
            foreach (ref readonly var frame in span)
            {
                if (frame.IsVideo) continue;
                writer.WriteField32((uint)frame.Mp4Size);
            }
        }
    }

    private void WriteStcoAtom(Mp4BoxWriter writer, bool isVideo)
    {
        // co64 writes 8-byte offsets, matching the 4 extra bytes per frame the constructor added
        // when it set _useCo64.
        using (writer.WriteBox(_useCo64 ? Mp4BoxType.Co64 : Mp4BoxType.Stco))
        {
            writer.WriteField32(0);
            var count = isVideo ? _videoFramesCount : _audioFramesCount;
            var span = Frames.Span;
            writer.WriteField32((uint) count);
            // Each frame is its own chunk, and its offset is the Mp4Pos set in the constructor.
            foreach (ref readonly var frame in span)
            {
                if (frame.IsVideo != isVideo) continue;
                if (_useCo64)
                {
                    writer.WriteField64((ulong) frame.Mp4Pos);
                }
                else
                {
                    writer.WriteField32((uint) frame.Mp4Pos);
                }
            }
        }
    }

    /// <summary>
    /// Builds a two-byte AudioSpecificConfig: 5 bits object type, 4 bits sampling-frequency index,
    /// 4 bits channel configuration, and 3 zero bits. Example: object type 2, 44100 Hz (index 4)
    /// and 2 channels give 0x12 0x10.
    /// </summary>
    private byte[] GetDefaultAudioExtraData()
    {

        if (!_hasAudio)
        {
            throw new Exception("Audio is not set");
        }
        var data = new byte[2];

        int aot = 2; // AAC // m_objectType=aac
        // freq holds the channel count, which is packed below as the 4-bit channel configuration.
        int freq = _audioChannels;

        int sr;
        // Maps sample rates to the MPEG-4 sampling-frequency index; rates not listed fall back to
        // index 3.
        switch (_audioSampleRate)
        {
            case 8000:
                sr = 11;
                break;
            case 11025:
                sr = 10;
                break;
            case 12000:
                sr = 9;
                break;
            case 16000:
                sr = 8;
                break;
            case 22050:
                sr = 7;
                break;
            case 24000:
                sr = 6;
                break;
            case 32000:
                sr = 5;
                break;
            case 44100:
                sr = 4;
                break;
            case 48000:
                sr = 3;                                       
                break;
            default:
                sr = 3; // 48k
                break;
        }

        int freqidx = sr;
        data[0] = data[1] = 0x00;
        data[0] |= (byte)((aot & 0x1f) << 3);
        data[0] |= (byte)((freqidx >> 1) & 0x0f);
        data[1] |= (byte)((freqidx & 1) << 7);
        data[1] |= (byte)((freq & 0x0f) << 3);

        return data;
    }

    public void Dispose()
    {
        // Returns the rented frame buffer to the pool; Frames, WriteMoov and the table writers all
        // read it, so none of them may be used afterwards.
        _frames.Dispose();
    }
}
