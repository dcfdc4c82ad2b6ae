/*
 * Stores one block of indices with the grid coordinate and rotation it belongs to, plus a buffer
 * location that stays 0 until SetBufferLoc sets it. The public stripNum and oriented fields also
 * start at 0 and are read and written directly.
 */
using Microsoft.DirectX.Direct3D;
using TTDotNet.Util;

namespace TTDotNet.Engine.ThreeDEngine
{
	public class IndexInfo 
	{
		private int[] indices;
		private Coordinate coord;
        private RotateType rot;
		private int bufferLoc;

        public int stripNum;
        public int oriented;

        public IndexInfo(int[] indices, Coordinate coord, RotateType rot, Texture tex)
        {
            this.indices = indices;
            this.coord = coord;
            this.rot = rot;

            this.bufferLoc = 0;

            this.stripNum = 0;
            this.oriented = 0;
        }

        public Coordinate GetCoord()
        {
            return coord;
        }

        public int[] GetIndices()
        {
            return indices;
        }

        public int GetBufferLoc()
        {
            return bufferLoc;
        }

        public RotateType GetRotateType()
        {
            return rot;
        }

        public void SetRotateType(RotateType rot)
        {
            this.rot = rot;
        }

        public void SetBufferLoc(int i)
        {
            this.bufferLoc = i;
        }

	}
}
