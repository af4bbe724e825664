using System;
using System.Threading.Tasks;

namespace BelvoTo.Utilities
{
    public static class TaskUtil
    {
        /// <summary>
        /// Completes once the condition holds, checking it every frequency milliseconds; with 0 it is checked
        /// again each time the main thread comes round (once a frame under the player loop).
        /// </summary>
        public static async Task WaitForCondition(Func<bool> condition, int frequency = 25)
        {
            while (!condition())
            {
                if (frequency <= 0)
                {
                    await Task.Yield();
                }
                else
                {
                    await Task.Delay(frequency);
                }
            }
        }
    }
}
