/*
 * Three mouse buttons, with Left as zero and the default value.
 */
namespace TTXNA.src.Engine.Input {
    public enum MouseButtons {
        Left, Right, Middle
    }
}
