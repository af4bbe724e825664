/*
 * Groups animations so they advance together. Setup passes the tick interval to every animation.
 * Step advances only the unfinished ones and reports whether all of them are now done, and
 * Complete cancels those still running. StoryboardEvent pairs a storyboard with an event kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Skia.Animations
{
    public class Storyboard
    {
        public List<IAnimation> Animations { get; } = new();
        internal bool Step()
        {
            // Completed animations are filtered out before stepping, so when none remain, Step
            // returns true without calling anything.
            List<IAnimation> list = Animations.Where(a => !a.IsCompleted).ToList();
            bool isCompleted = true;

            foreach (IAnimation i in list)
            {
                i.Step();

                isCompleted = i.IsCompleted && isCompleted;
            }

            return isCompleted;
        }

        public void Setup(double interval)
        {
            Animations.ForEach(a => a.Setup(interval));
        }

        public void Complete()
        {
            Animations.Where(a => !a.IsCompleted).ToList().ForEach(a => a.Cancel());
        }
    }

    public class StoryboardEvent
    {
        public enum EventType
        {
            Begin,
            End,
            Clean,
            Continue, //not finished animation
            Pause //stops ticking, without completing
        }

        public Storyboard? Storyboard { get; set; }
        public EventType Type { get; set; }
    }

    public static class StoryboardExtensions
    {
        public static bool AllAnimationsCompleted(this Storyboard storyboard)
        {
            return storyboard.Animations.All(o => o.IsCompleted);
        }
    }
}
