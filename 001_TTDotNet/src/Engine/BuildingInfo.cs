/*
 * Holds a building's mesh path and footprint, turning a flat bit mask into a grid of occupied
 * squares that the occupancy queries index by x and z.
 */
using System;
using System.Collections;
using System.Drawing;

using TTDotNet.Util;

namespace TTDotNet.Engine
{
	public struct BuildingInfo
	{
		private String meshPath;
		private Size size;
		private bool[,] occupied;
		
		public BuildingInfo(String meshPath, Size size, BitArray squares)
		{
		    // The mask is row-major: for a 3 by 2 footprint, bit 4 gives j = 1 and i = 1, so it
		    // lands in occupied[1,1]. A mask of any other length throws.
		    if(size.Height * size.Width == squares.Count)
			{ 
			    occupied = new bool[size.Width,size.Height];
				
				for(int j = 0; j < size.Height; j++)
				{
				    for(int i=0;i<size.Width;i++)
					{
						occupied[i,j] = squares[j*size.Width + i];
					}
				}

				this.size = size;
				this.meshPath = meshPath;
			}
			else
			{
				throw new Exception("Invalid occupied squares mask");
			}
		}
		
		public String MeshPath
		{
			get{ return meshPath; }
		}
		
		public Size Dimensions
		{
			get{ return size; }
		}
		
		public bool SquareOccupied(Coordinate coord)
		{
			return occupied[coord.X, coord.Z];
		}

        public bool SquareOccupied(int x, int z)
        {
            return occupied[x, z];
        }
	}
}
