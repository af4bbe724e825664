/*
 * Data holders filled by the HLS parser. HLSStart keeps a start offset and an optional precision
 * flag. HLSVariant keeps one stream variant's URI and attributes, with nullable members left null
 * when absent.
 */
using System;

namespace Pelberia.Media.Formats.HLS
{
	public class HLSStart
	{
		public TimeSpan TimeOffset { get; set; }
		public bool? Precise { get; set; }
	}

	public class HLSVariant
	{
		public string Uri { get; set; }
		/// <summary>
		/// Not nullable, so it stays 0 when no program id is given.
		/// </summary>
		public int ProgramId { get; set; }
		public long? Bandwidth { get; set; }
		public long? AverageBandwidth { get; set; }
		public string Codecs { get; set; }
		public double? FrameRate { get; set; }
		public int? ResolutionVertical { get; set; }
		public int? ResolutionHorizontal { get; set; }
		public HLSHDCPLevel? HDCPLevel { get; set; }
		public string Audio { get; set; }
		public string Video { get; set; }
		public string Subtitles { get; set; }
		public string ClosedCaptions { get; set; }
	}
}
