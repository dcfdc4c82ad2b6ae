/*
 * Declares a train station as a Station with rotation Zero and the Train station type, alongside
 * an empty Platform class.
 */
using System;
using System.Collections.Generic;

using TTDotNet.Engine.Companies;
using TTDotNet.Util;

namespace TTDotNet.Engine.Stations
{
    public class TrainStation : Station
    {
        public TrainStation(Company company, String name, Coordinate coord, List<Platform> platforms) : base(name, company, coord, RotateType.Zero, StationType.Train)
        {
        }
    }
    
    public class Platform
    {
        public Platform()
        {
        }
    }
}
