/*
 * Stores player bio values, each wrapped in SeasonBasedValue so it carries the season it belongs
 * to: transfer status, eligibility year and height, plus an obsolete flag.
 */
using System;

namespace LanvaLix.Basketball
{
	public class SeasonBasedValue<T>
	{
		public T Value { get; set; }
		public BasicMonikerRef Season { get; set; }
	}

	public class PlayerBioData
 	{
	 	public string CareerId { get; set; }
		[Obsolete("this was only included for a single client and is no longer needed.")]
	 	public bool? HasJucoExperience { get; set; }
	 	public SeasonBasedValue<TransferStatus> TransferStatus { get; set; }
		public SeasonBasedValue<EligibilityYear> EligibilityYear { get; set; }
		public SeasonBasedValue<int> Height { get; set; }
 	}
}
