using System;
using System.Collections.Generic;

namespace TTDotNet.Engine.Stations
{
    /// <summary>
    /// Shared per-type description of a station: its name and the meshes to choose from.
    /// </summary>
    public struct StationInfo
    {
        private String stationName;
        private List<BuildingInfo> meshTypes;

        public StationInfo(string name)
        {
            stationName = name;
            meshTypes = new List<BuildingInfo>();
        }

        public void AddBuildingInfo(BuildingInfo info)
        {
            meshTypes.Add(info);
        }

        public BuildingInfo GetBuildingInfo(int num)
        {
            return meshTypes[num];
        }

        public int MeshesAvailable { get { return this.meshTypes.Count; } }
        public string Name { get { return stationName; } }
    }
}
