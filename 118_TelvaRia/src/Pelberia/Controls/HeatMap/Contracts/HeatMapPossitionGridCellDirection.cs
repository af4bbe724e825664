/*
 * Bit flags naming the eight neighbour directions of a grid cell, combined with bitwise OR.
 */
using System;

namespace Pelberia.Controls.HeatMap.Contracts
{
	[Flags]
	public enum HeatMapPossitionGridCellDirection : int
	{
		/// <summary>
		/// OR of all eight single bits, so 0b1111_1111, which is 255.
		/// </summary>
		All = Left | Right | Top | Bottom | TopLeft | TopRight | BottomLeft | BottomRight,

		Left        = 0b0000_0001,
		Right       = 0b0000_0010,
		Top         = 0b0000_0100,
		Bottom      = 0b0000_1000,

		TopLeft     = 0b0001_0000,
		TopRight    = 0b0010_0000,
		BottomLeft  = 0b0100_0000,
		BottomRight = 0b1000_0000,

		/// <summary>
		/// Equals Left | Right | Top | Bottom; DiagonalsAll equals the four diagonal bits.
		/// </summary>
		StraightLineAll = 0b0000_1111,
		DiagonalsAll    = 0b1111_0000,

	}
}
