using System;

namespace TTDotNet.Util
{
    // Doc: Directions are relative to the viewer (i.e. who is facing South- so the 'top' of the screen).
    public enum RoadType
    {
        /// <summary>
        /// Half is zero, so an unset road type reads as Half.
        /// </summary>
        Half,
        Straight,
        Corner,
        Crossroads,
        Junction
    }
}
