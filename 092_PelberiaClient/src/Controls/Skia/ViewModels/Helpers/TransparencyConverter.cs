/*
 * Maps a byte alpha to a transparency percentage and back, inverted so that alpha 255 gives 0 and
 * alpha 0 gives 100.
 */
using System;

namespace Pelberia.Client.Controls.Skia.ViewModels.Helpers;

public static class TransparencyConverter
{
	private const float TransparencyMax = 100.0f;
	private const float TransparencyMultiplier = 0.39215687f;

	public static float FromAlpha(byte alpha)
	{
		return TransparencyMax - alpha * TransparencyMultiplier;
	}

	public static byte ToAlpha(float transparency)
	{
		return Convert.ToByte((TransparencyMax - transparency) / TransparencyMultiplier);
	}
}
