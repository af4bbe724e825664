/*
 * Metadata for one file from an encoder. It ties encoder, logger and game ids to the file's name,
 * location, segment numbering, duration and upload job fields.
 */
using System;

namespace Pelberia.Baseball.DataContracts.Operations
{
    public class EncoderFile
    {
        public uint EncoderIid {
            get;
            set;
        }
        public uint LoggerIid {
            get;
            set;
        }
        public uint GameIid {
            get;
            set;
        }
        public string SourceFileName {
            get;
            set;
        }
        /// <summary>
        /// SegmentNumber and EncoderSegmentNo are separate fields, and nothing here keeps them in
        /// step.
        /// </summary>
        public uint SegmentNumber {
            get;
            set;
        }
        public string Location {
            get;
            set;
        }
        /// <summary>
        /// Duration is a TimeSpan while EncoderFileDuration is a bare uint, so convert one before
        /// comparing them.
        /// </summary>
        public TimeSpan Duration {
            get;
            set;
        }
        public uint EncoderSegmentNo {
            get;
            set;
        }
        /// <summary>
        /// UploadJobId (uint) and JobId (string) are independent job identifiers of different
        /// types.
        /// </summary>
        public uint UploadJobId {
            get;
            set;
        }
        public byte Recording {
            get;
            set;
        }
        /// <summary>
        /// EncoderFileId is a signed long, unlike the unsigned ids above.
        /// </summary>
        public long EncoderFileId {
            get;
            set;
        }
        public string EncoderFileName {
            get;
            set;
        }
        public uint EncoderFileLen {
            get;
            set;
        }
        public uint EncoderFileDuration {
            get;
            set;
        }
        public DateTime LastUpdated {
            get;
            set;
        }
        public string JobId {
            get;
            set;
        }
        public string UploadAngleName {
            get;
            set;
        }
    }
}
