/*
 * Contract for per-frame updates that receive XNA's GameTime.
 */
using Microsoft.Xna.Framework;

namespace TTXNA.src.Util {
    public interface TTUpdateable {
        void Update(GameTime elapsedTime);
    }
}
