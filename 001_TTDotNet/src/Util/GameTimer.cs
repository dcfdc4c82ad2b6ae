/*
 * Wraps a Stopwatch: Start, Stop and Reset pass straight through, and elapsed time is read as
 * whole milliseconds or as seconds.
 */
using System.Diagnostics;

namespace TTDotNet.Util
{
    /// <summary>
    /// Timer for the game
    /// </summary>
    public class GameTimer
    {
        Stopwatch stopwatch;

        public GameTimer()
        {
            stopwatch = new Stopwatch();
        }

        public void Start()
        {
            stopwatch.Start();
        }

        public void Stop()
        {
            stopwatch.Stop();
        }

        public void Reset()
        {
            stopwatch.Reset();
        }

        public long ElapsedMilliseconds
        {
            get { return stopwatch.ElapsedMilliseconds; }
        }

        public float ElapsedFraction
        {
            get
            {
                // Ticks divided by ticks per second gives seconds, not a 0–1 fraction; 1.5 s
                // elapsed yields 1.5.
                return ((float)(stopwatch.ElapsedTicks)) / (float)Stopwatch.Frequency;
            }
        }
    }
}
