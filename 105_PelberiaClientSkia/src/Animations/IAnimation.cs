/*
 * Contract that Storyboard drives: Setup with a tick interval, then Step on each tick until
 * IsCompleted, or Cancel.
 */
namespace Pelberia.Client.Skia.Animations
{
    public interface IAnimation
    {
        bool IsRepeat { get; set; }
        double Duration { get; set; }
        bool IsCompleted { get; }
        void Step();
        void Cancel();
        void Setup(double interval);
    }
}
