using System;

namespace Pelberia.Client.Controls.Slider.ViewModels;

/// <summary>
/// In and Out are bit flags combined with a range type, e.g. TrimIn is 16 | 2 = 18.
/// </summary>
[Flags]
public enum SliderMarkerType
    {
      In = 2,
      Out = 4,
      Trim = 16, // 0x00000010
      Cut = 32, // 0x00000020
      Condense = 64, // 0x00000040
      Measure = 128, // 0x00000080
      TrimIn = Trim | In, // 0x00000012
      TrimOut = Trim | Out, // 0x00000014
      CutIn = Cut | In, // 0x00000022
      CutOut = Cut | Out, // 0x00000024
      CondenseIn = Condense | In, // 0x00000042
      MeasureIn = Measure | In, // 0x00000082
      MeasureOut = Measure | Out, // 0x00000084
    }
