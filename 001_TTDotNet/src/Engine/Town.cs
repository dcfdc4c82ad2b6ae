/*
 * A town with a name and home coordinate that owns a list of industries. AddNewIndustry builds
 * each industry from a coordinate, rotation and type, and Update passes the elapsed time to every
 * industry in the order they were added.
 */
using System;
using System.Collections.Generic;

using TTDotNet.Engine.Industries;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.Create;
using TTDotNet.Engine.Files;
using TTDotNet.Util;

namespace TTDotNet.Engine
{
    public class Town
    {
        private string townName;
        private Coordinate homeCoord;

        private List<Industry> ownedIndustries;

        public Town(string townName, Coordinate homeCoord)
        {
            this.townName = townName;
            this.homeCoord = homeCoord;

            ownedIndustries = new List<Industry>();
        }

        public void AddNewIndustry(Coordinate coord, RotateType rotType, IndustryType type)
        {
            ownedIndustries.Add(new Industry(coord, rotType, type));
        }

        public void Update(TimeSpan timePassed)
        {
            foreach(Industry i in ownedIndustries)
            {
                i.Update(timePassed);
            }
        }

    }
}
