/*
 * Holds display settings shared by heat-map pitch markers: a brush palette, a table of size
 * dimensions, a flag for BIP out lines, and two colour mappings given at construction, one by
 * pitch type and one by hit trajectory.
 */
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using System;
using System.Reactive;
using Avalonia;

namespace Pelberia.Baseball.Core.UIModel
{
    public class HMPitchUISettings : ReactiveObject
    {
        private IBrush[] _brushes;
        private double[] _sizeIndexesDimensions;
        private Func<PitchType, IBrush> _pitchTypeToBrush;
        private Func<HitTrajectory, IBrush> _hitResultToBrush;

        public HMPitchUISettings(Func<PitchType, IBrush> pitchTypeToBrush = null, Func<HitTrajectory, IBrush> hitResultToBrush = null)
        {
            _pitchTypeToBrush = pitchTypeToBrush;
            _hitResultToBrush = hitResultToBrush;
        }

        public IBrush[] Brushes
        {
            get => _brushes;
            set => this.RaiseAndSetIfChanged(ref _brushes, value);
        }

        public double[] SizeIndexesDimensions
        {
            get => _sizeIndexesDimensions;
            set => this.RaiseAndSetIfChanged(ref _sizeIndexesDimensions, value);
        }

        /// <summary>
        /// Both mapping methods invoke the constructor delegates directly, so calling one that was
        /// left null throws NullReferenceException.
        /// </summary>
        public IBrush PitchTypeToBrush(PitchType type) => _pitchTypeToBrush.Invoke(type);

        public IBrush HitResultToBrush(HitTrajectory type) => _hitResultToBrush.Invoke(type);

        public bool ShowBipOutLines { get; set; }
    }
}
