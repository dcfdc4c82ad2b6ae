/*
 * Contract for objects that draw themselves through a TTCamera passed to Render.
 */
using TTXNA.src.Engine.Graphics;

namespace TTXNA.src.Util {
    public interface TTRenderable {
        void Render(TTCamera camera);
    }
}
