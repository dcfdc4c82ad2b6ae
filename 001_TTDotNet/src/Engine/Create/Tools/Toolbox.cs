using System;
using System.Collections.Generic;
using System.Drawing;

using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine.Create.Tools
{
    /// <summary>
    /// Holds all the <code>Tool</code>s available for the player to use in create mode.
    /// </summary>
    public class Toolbox
    {
        /// <summary>
        /// Tools are stored by ToolType, so each type holds at most one tool; BuildTools replaces
        /// any earlier tool of the same type.
        /// </summary>
        Game game;
        Dictionary<ToolType, Tool> tools;

        Tool currentTool;

        /// <summary>
        /// Construct a <code>Toolbox</code>.
        /// </summary>
        public Toolbox(Game game)
        {
            try
            {
                this.tools = new Dictionary<ToolType, Tool>();

                this.game = game;
                BuildTools();

                if (Game.debug) Game.logger.WriteLine("Toolbox Creation Completed Successfully" +
                    " after " + Game.texTime.ElapsedMilliseconds + "ms");
            }
            catch (Exception e)
            {
                Game.CloseOnException(e);
            }
        }

        /// <summary>
        /// Checks to see if a <code>Tool</code> is active
        /// </summary>
        /// <param name="toolType">The <codeToolType</code></param>
        /// <returns>True if it's active otherwise false</returns>
        public bool IsActive(ToolType toolType)
        {
            // Throws KeyNotFoundException for a ToolType that BuildTools did not register.
            return tools[toolType].Active;
        }

        /// <summary>
        /// Sets the tools up ready for use
        /// </summary>
        public void BuildTools()
        {
            // Each call creates a fresh set of tools, and tools built earlier are dropped from the
            // dictionary.
            BuildRoadTool roadTool = new BuildRoadTool(game);
            tools[ToolType.Road] = roadTool;

            // The station and vehicle select tools are the cursor tools that ChangeToolStatus
            // switches as a group.
            StationSelectTool ssTool = new StationSelectTool(game);
            tools[ToolType.StationSelect] = ssTool;
            ssTool.CursorTool = true;

            VehicleSelectTool vsTool = new VehicleSelectTool(game);
            tools[ToolType.VehicleSelect] = vsTool;
            vsTool.CursorTool = true;

            LandscapingTool landTool = new LandscapingTool(game);
            tools[ToolType.Landscaping] = landTool;

            BusStationTool busStTool = new BusStationTool(game);
            tools[ToolType.BusStation] = busStTool;

            RoadDepotTool roadDepTool = new RoadDepotTool(game);
            tools[ToolType.RoadDepot] = roadDepTool;

            BuildTunnelTool roadTunTool = new BuildTunnelTool(game);
            tools[ToolType.RoadTunnel] = roadTunTool;
        }

        /// <summary>
        /// If a mouse button is pressed, call this function passing on the
        /// point where the cursor was and the <code>GridPickData</code> at
        /// that point.
        /// </summary>
        /// <param name="mouseLocation">Where the cursor was</param>
        /// <param name="data">The associated <code>GridPickData</code></param>
        public void MouseDown(Point mouseLocation, GridPickData data)
        {
            // Every active tool receives the event, so several tools can react to the same click.
            // The order follows the dictionary's enumeration.
            foreach (Tool t in tools.Values)
            {
                if (t.Active)
                {
                    t.MouseDown(mouseLocation, data);
                }
            }
        }

        /// <summary>
        /// If a mouse button is released, call this function passing on the
        /// point where the cursor was and the <code>GridPickData</code> at
        /// that point.
        /// </summary>
        /// <param name="mouseLocation">Where the cursor was</param>
        /// <param name="data">The associated <code>GridPickData</code></param>
        public void MouseUp(Point mouseLocation, GridPickData data)
        {
            foreach (Tool t in tools.Values)
            {
                if (t.Active)
                {
                    t.MouseUp(mouseLocation, data);
                }
            }
        }

        /// <summary>
        /// If the mouse is moved, call this function passing on the
        /// point where the cursor was and the <code>GridPickData</code> at
        /// that point.
        /// </summary>
        /// <param name="mouseLocation">Where the cursor was</param>
        /// <param name="data">The associated <code>GridPickData</code></param>
        public void MouseMove(Point mouseLocation, GridPickData data)
        {
            foreach (Tool t in tools.Values)
            {
                if (t.Active)
                {
                    t.MouseMove(mouseLocation, data);
                }
            }
        }

        /// <summary>
        /// Change the status of a tool to active or inactive.
        /// </summary>
        /// <param name="toolType">The tool to change</param>
        /// <param name="active">Desired status, <code>true</code> if activating.</param>
        public void ChangeToolStatus(ToolType toolType, bool active)
        {
            // Set this tool's state first. The cursor-tool loops below can then overwrite it if
            // this tool is itself a cursor tool.
            tools[toolType].Active = active;

            // turn off all other "cursor" tools
            if (!tools[toolType].CursorTool && active)
            {
                // Turning on a construction tool switches the cursor tools off while it is in use.
                foreach (Tool t in tools.Values)
                {
                    if (t.CursorTool) t.Active = false;
                }
            }
            else     // turn them back on
            {
                // Turning a construction tool off, or a cursor tool on, re-enables every cursor
                // tool.
                foreach (Tool t in tools.Values)
                {
                    if (t.CursorTool) t.Active = true;
                }
            }
        }

        /// <summary>
        /// Gets a particular <code>Tool</code>.
        /// </summary>
        /// <param name="toolType">The tool to return</param>
        /// <returns></returns>
        public Tool GetTool(ToolType toolType)
        {
            return tools[toolType];
        }
    }
}
