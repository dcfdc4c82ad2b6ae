/*
 * Holds one terrain corner's height, which can change after construction, and its compass
 * direction, which is set only in the constructor and exposed read-only.
 */
using TTXNA.src.Util;

namespace TTXNA.src.Engine.Terrain
{
    public class Corner
    {
        int height;
        Direction compassPoint;

        public Corner(int height, Direction dir)
        {
            this.height = height;
            this.compassPoint = dir;
        }

        public int Height
        {
            get
            {
                return height;
            }
            // No range check is made, so any int, including a negative one, is stored as given.
            set
            {
                height = value;
            }
        }

        public Direction Direction
        {
            get
            {
                return compassPoint;
            }
        }
    }
}
