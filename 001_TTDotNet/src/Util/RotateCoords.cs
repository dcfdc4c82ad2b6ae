/*
 * Maps each of four vertex slots to a unit-square corner for rotations of 0 to 3 quarter turns.
 * get indexes the table by rotation and then by vertex, each from 0 to 3.
 */
namespace TTDotNet.Util
{
    public class RotateCoords
    {
        private Coordinate[,] rotateCoords;

        public RotateCoords()
        {
            rotateCoords = new Coordinate[4, 4];

            setupRotateCoords();
        }

        public Coordinate get(int rotType, int vertNum)
        {
            return rotateCoords[rotType, vertNum];
        }

        private void setupRotateCoords()
        {
            Coordinate bl = new Coordinate(0, 0);
            Coordinate br = new Coordinate(1, 0);
            Coordinate tl = new Coordinate(0, 1);
            Coordinate tr = new Coordinate(1, 1);

            rotateCoords[0, 0] = bl;
            rotateCoords[0, 1] = br;
            rotateCoords[0, 2] = tl;
            rotateCoords[0, 3] = tr;

            // Each row moves every corner one step along bl, tl, tr, br and back to bl, so slot 0
            // goes from (0,0) to (0,1), then (1,1), then (1,0).
            rotateCoords[1, 0] = tl;
            rotateCoords[1, 1] = bl;
            rotateCoords[1, 2] = tr;
            rotateCoords[1, 3] = br;

            rotateCoords[2, 0] = tr;
            rotateCoords[2, 1] = tl;
            rotateCoords[2, 2] = br;
            rotateCoords[2, 3] = bl;

            rotateCoords[3, 0] = br;
            rotateCoords[3, 1] = tr;
            rotateCoords[3, 2] = bl;
            rotateCoords[3, 3] = tl;
        }
    }
}
