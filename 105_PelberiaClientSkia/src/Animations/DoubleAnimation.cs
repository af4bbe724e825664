/*
 * Steps a double from From to To in equal increments, one per Step call. Setup sizes each
 * increment from Duration and the tick interval, and resets Target to From.
 */
using System;

namespace Pelberia.Client.Skia.Animations
{
    public class DoubleAnimation : CalculateAnimation<double>
    {
        private double _step;

        public override void Setup(double interval)
        {
            base.Setup(interval);
            IsReverting = false;

            // For example, Duration 300 and interval 10 give 30 steps; going from 0 to 60, each
            // step adds 2, and the sign is negated when To is below From.
            var stepCount = Duration / interval;
            _step = Math.Abs(To - From) / stepCount;
            _step *= To > From ? 1 : -1;
            Target = From;
        }

        public override void Step()
        {
            if (IsCompleted)
            {
                return;
            }

            if ((_step > 0 && Target < To) || (_step < 0 && Target > To))
            {
                Target += _step;
            }

            if ((_step > 0 && Target >= To) || (_step < 0 && Target <= To))
            {
                Target = To;

                // The animation ends here unless a revert leg is still due or it repeats. With
                // IsRevert set, the step flips sign and From and To swap.
                if ((!IsRevert || IsReverting) && !IsRepeat)
                {
                    IsCompleted = true;
                }

                if (IsRevert)
                {
                    _step *= -1;
                    IsReverting = !IsReverting;
                }
                else if (IsRepeat)
                {
                    Target = From;
                }
            }
        }
    }
}
