/*
 * Gives clickable shapes a replaceable state object that carries enabled status, last execution
 * time, command handling and, when the state is animatable, playback and storyboards. Setting
 * ShapeType asks the subclass to build the state through SetState, and the constructor does this,
 * so State exists before any other member reads it. Preview flags, activation and storyboard calls
 * forward to State. Members that only apply to animatable states do nothing or return false or
 * null when the state is not animatable.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Skia.Animations;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes
{
    public abstract class ActionableShape<TViewModel, TShapeState> : RectangleShape<TViewModel>, IActionableShape
        where TViewModel : class, IRectangleBaseConfiguration, IShapeConfigurationWithBorder, IShapeConfigurationWithFill
        where TShapeState : IShapeState
    {
        private ShapeType _shapeType;

        protected bool IsPreview;
        
        protected TShapeState State { get; set; }

        protected abstract void SetState(ShapeType type);

        /// <summary>
        /// Replaces the state without calling SetState, so ShapeType keeps its value while the new
        /// state may not match it.
        /// </summary>
        internal void OverrideState(TShapeState shapeState)
        {
            State = shapeState;
        }
        
        public ShapeType ShapeType
        {
            get => _shapeType;
            set
            {
                // SetState runs when the type changes or no state exists yet, so setting the same
                // type keeps the existing state.
                if (_shapeType != value || State == null)
                {
                    _shapeType = value;
                    SetState(_shapeType);
                }
            }
        }
        
        public override bool IsEnabled => State.IsEnabled;

        public DateTime? LastExecuteTime => State.LastExecuteTime;

        /// <summary>
        /// The ShapeType assignment runs the subclass SetState before any derived constructor body,
        /// so an override must not depend on fields assigned there.
        /// </summary>
        public ActionableShape(TViewModel config, Guid id, ShapeType type) : base(config, id)
        {
            ShapeType = type;
        }

        public void PreviewAction()
        {
            IsPreview = true;
        }
        
        public void PreviewCompleted()
        {
            IsPreview = false;
        }
        
        public bool IsActivated => State is IAnimatableShapeState animatableShapeState && animatableShapeState.IsPlaying;

        public void SetIsActivated(bool isPlaying)
        {
            if (State is IAnimatableShapeState animatableShapeState)
            {
                animatableShapeState.SetIsPlaying(isPlaying);
            }
        }

        public virtual StoryboardEvent GetStoryboard()
        {
            return (State as IAnimatableShapeState)?.GetStoryboard();
        }

        public StoryboardEvent GetCurrentlyRunningStoryboard()
        {
            return (State as IAnimatableShapeState)?.GetCurrentlyRunningStoryboard();
        }

        public virtual void ExecuteCommand(ExecuteShapeCommandArgs executionArgs)
        {
            State.ExecuteCommand(executionArgs);
        }

        /// <summary>
        /// Any part of the shape counts, and the hit part is discarded.
        /// </summary>
        public virtual bool CanExecuteAction(SKPoint hitLocation)
        {
           return HitTest(hitLocation, out _);
        }
        
        /// <summary>
        /// Returns an empty rectangle in place of the base snapping box.
        /// </summary>
        public override SKRect GetSnappingBox()
        {
            return SKRect.Empty;
        }
    }
}
