/*
 * Contract for updates that take a plain TimeSpan of elapsed time instead of GameTime.
 */
using System;

namespace TTXNA.src.Util {
    public interface TTWorldUpdateable {
        void Update(TimeSpan elapsedTime);
    }
}
