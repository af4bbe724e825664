/*
 * Record of one shot: id, location and type, compared by value.
 */
using System;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

namespace Pelberia.Client.Controls.ShotChart.ViewModels;

public record ShotPoint(Guid Id, ShotLocation ShotLocation, ShotPointType ShotPointType);
