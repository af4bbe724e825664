/*
 * Base state shared by animations: IsCompleted starts true, so an animation stays idle until Setup
 * clears it. Cancel sets it back to true, and subclasses supply Step.
 */
using Pelberia.Client.Skia.Animations;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Pelberia.Client.Skia.Animations
{
    public abstract class AnimationBase : IAnimation
    {
        public bool IsCompleted { get; protected set; } = true;
        public abstract void Step();
        public bool IsRepeat { get; set; }
        public double Duration { get; set; }

        public virtual void Setup(double interval)
        {
            IsCompleted = false;
        }

        public virtual void Cancel()
        {
            IsCompleted = true;
        }
    }
}
