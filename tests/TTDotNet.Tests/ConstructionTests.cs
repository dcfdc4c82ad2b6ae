/*
 * Plays a 32-tile game through PlayedGame and checks the road construction tools by what they
 * leave on the map, in the road network, in the toolbox and in the list of open windows. Most
 * tests first call StartAndOpenRoadConstruction, then click the fixed button points below and
 * press or release at ScreenOf positions of world points, so each step depends on the window
 * layout and the first camera view that the class summary gives. Results are read from static
 * members of Game and World that all tests share, which is why the assembly's CollectionBehavior
 * setting runs tests one at a time.
 */
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using TTDotNet.Engine;
using TTDotNet.Engine.Create.Tools;
using TTDotNet.Engine.GUI;
using TTDotNet.Engine.GUI.Windows.Depot;
using TTDotNet.Engine.GUI.Windows.Info;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.Stations.Depot;
using TTDotNet.Engine.Terrain;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Util;
using Xunit;

namespace TTDotNet.Tests
{
    /// <summary>
    /// On a 32-tile map the camera first shows tile (x, z) at ScreenOf(x, 0, z); tile sides and
    /// corners lie half a tile from the centre. The road construction window opens at (300, 300),
    /// and the windows it opens at (300, 396).
    /// </summary>
    public class ConstructionTests
    {
        /// <summary>
        /// Buttons of the road construction window at (300, 300): Road to Landscaping sit 66 pixels
        /// apart on y = 360, and Close lies 14 pixels right of and below the window's top-left
        /// corner.
        /// </summary>
        static readonly Point Road = new Point(334, 360), Tunnel = new Point(400, 360), Depot = new Point(466, 360),
            Bus = new Point(532, 360), Landscaping = new Point(598, 360), Close = new Point(314, 314);
        /// <summary>
        /// Points in the windows that open at (300, 396): CloseBelow has the same 14-pixel offset
        /// from that corner as Close has from its own, North is clicked in the depot and bus
        /// station windows before building, and Lower and Raise are clicked in the landscaping
        /// window.
        /// </summary>
        static readonly Point North = new Point(350, 470), CloseBelow = new Point(314, 410),
            Lower = new Point(326, 446), Raise = new Point(376, 446);

        /// <summary>
        /// Starts a 32-tile game and clicks (32, 32), after which the road construction window
        /// stands at (300, 300), so the points above can be clicked; the caller disposes the game.
        /// </summary>
        static PlayedGame StartAndOpenRoadConstruction()
        {
            PlayedGame game = PlayedGame.Start(32);
            game.Click(new Point(32, 32));
            return game;
        }

        /// <summary>
        /// Reads the private gameWindows field of the GUIManager in Game.newGUI by reflection; if
        /// that field is renamed, GetField gives null and the call throws NullReferenceException.
        /// </summary>
        internal static IList OpenWindows()
        {
            return (IList)typeof(GUIManager).GetField("gameWindows", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.newGUI);
        }

        [Fact]
        public void RoadDraggedBetweenTwoTilesIsInTheNetworkAndOnTheTiles()
        {
            using (PlayedGame game = StartAndOpenRoadConstruction())
            {
                game.Click(Road);
                // x 8.65 lies 0.15 inside tile 9 (8.5 to 9.5) and 11.35 lies 0.15 inside tile 11
                // (10.5 to 11.5), so the drag covers tiles 9 to 11, the ones the loop checks.
                game.Press(game.ScreenOf(8.65f, 0, 5));
                game.Release(game.ScreenOf(11.35f, 0, 5));
                for (int x = 9; x <= 11; x++)
                {
                    Assert.Equal(LandType.Road, Game.gameWorld.Map.GetLandType(x, 5));
                    Assert.Equal(TileType.RoadStraight, World.roadNetwork.GetRoadType(new DDDCoordinate(x, 0, 5)));
                }
                // Closing the window must also turn the road tool off.
                game.Click(Close);
                Assert.False(Game.toolbox.IsActive(ToolType.Road));
            }
        }

        [Fact]
        public void TunnelToolOverFlatLandDoesNotHang()
        {
            using (PlayedGame game = StartAndOpenRoadConstruction())
            {
                game.Click(Tunnel);
                // The test finishes only if this click on flat ground returns; the tunnel tool is
                // then expected to stay active.
                game.Click(game.ScreenOf(10, 0, 5));
                Assert.True(Game.toolbox.IsActive(ToolType.RoadTunnel));
            }
        }

        [Fact]
        public void RoadDepotAndBusStationAreBuiltWithTheirWindows()
        {
            using (PlayedGame game = StartAndOpenRoadConstruction())
            {
                game.Click(Depot);
                game.Click(North);
                // The drag starts on tile (12, 6), where the depot is then found, and ends on the
                // neighbouring tile (12, 5).
                game.Press(game.ScreenOf(12, 0, 6));
                game.Release(game.ScreenOf(12, 0, 5));
                // CloseBelow shuts the depot window at (300, 396); the bus station window opens at
                // the same place, so the next North click falls in it.
                game.Click(CloseBelow);
                game.Click(Bus);
                game.Click(North);
                game.Click(game.ScreenOf(13, 0, 6));
                Assert.IsType<RoadDepot>(Game.gameWorld.Map.GetStationOnTile(12, 6));
                Assert.IsType<BusStation>(Game.gameWorld.Map.GetStationOnTile(13, 6));
            }
        }

        [Fact]
        public void CornerIsRaisedAndLowered()
        {
            using (PlayedGame game = StartAndOpenRoadConstruction())
            {
                // Tile (13, 8) near its corner (14, 9).
                Point corner = game.ScreenOf(13.4f, 0, 8.4f);
                game.Click(Landscaping);
                // Corner (14, 9) stands at world (13.5, 8.5), so the point clicked is 0.1 from the
                // +X and +Z sides of tile (13, 8); one Raise click takes the corner from 0 to 2,
                // and one Lower click takes it back to 0.
                game.Click(Raise);
                game.Click(corner);
                Assert.Equal(2, Game.gameWorld.Map.GetCornerHeight(14, 9));
                game.Click(Lower);
                game.Click(corner);
                Assert.Equal(0, Game.gameWorld.Map.GetCornerHeight(14, 9));

                // An edit that is cancelled puts back the height from before its first change.
                Game.gameWorld.Map.EditLand(new CornerHeight(14, 9, 2));
                Game.gameWorld.Map.EditLand(new CornerHeight(14, 9, 4));
                // Cancelling after two edits to the same corner gives 0, its height after the
                // Lower click, not the 2 of the first edit.
                Game.gameWorld.Map.CancelEdit();
                Assert.Equal(0, Game.gameWorld.Map.GetCornerHeight(14, 9));
            }
        }

        [Fact]
        public void SideNearARaisedCornerIsPickedOnTheSlope()
        {
            using (PlayedGame game = PlayedGame.Start(32))
            {
                // Corner (11, 6) of tile (10, 6) raised to 4 stands at (10.5, 1, 5.5). A point of
                // the +X side's triangle, most of the way to that corner:
                Game.gameWorld.Map.EditLand(new CornerHeight(11, 6, 4));
                Game.gameWorld.Map.UpdateLand();
                // The tile's centre height in world units, for the centre's share of the point
                // below.
                float centre = Game.gameWorld.Map.GetTileHeight(10, 6) / Game.heightScale;
                // The point weights the tile centre (10, centre, 6) by 0.2, corner (10.5, 0, 6.5)
                // by 0.1 and the raised corner by 0.7, giving (10.4, 0.2 × centre + 0.7, 5.7), a
                // point on that sloped triangle.
                GridPickData data = game.Pick(game.ScreenOf(0.2f * 10 + 0.8f * 10.5f, 0.2f * centre + 0.7f, 0.2f * 6 + 0.1f * 6.5f + 0.7f * 5.5f));
                Assert.Equal(new Coordinate(10, 6), data.Coord);
                // RotateType.Ninety is the side the test expects for +X.
                Assert.Equal(RotateType.Ninety, data.TileSide);
            }
        }

        [Fact]
        public void ClickOnBusStationOrDepotOpensItsWindow()
        {
            using (PlayedGame game = PlayedGame.Start(32))
            {
                // The game builds a bus station at (12, 12) and a road depot at (6, 6).
                game.Click(game.ScreenOf(12, 0, 12));
                game.Click(game.ScreenOf(6, 0, 6));
                // Both windows must be found after the two clicks, so opening the depot window
                // must leave the station window open.
                Assert.Contains(OpenWindows().Cast<object>(), w => w is StationInfoWindow);
                Assert.Contains(OpenWindows().Cast<object>(), w => w is RoadDepotWindow);
            }
        }

        [Fact]
        public void ConstructionToolSwitchesBothCursorToolsOffAndBackOn()
        {
            using (PlayedGame game = StartAndOpenRoadConstruction())
            {
                game.Click(Road);
                // Choosing the road tool turns off both StationSelect and VehicleSelect; clicking
                // Road again turns the road tool off and both back on.
                Assert.False(Game.toolbox.IsActive(ToolType.StationSelect) || Game.toolbox.IsActive(ToolType.VehicleSelect));
                game.Click(Road);
                Assert.True(Game.toolbox.IsActive(ToolType.StationSelect) && Game.toolbox.IsActive(ToolType.VehicleSelect));
            }
        }

        [Fact]
        public void ReleaseOverAWindowIsNotPassedToTheToolsUnderIt()
        {
            using (PlayedGame game = StartAndOpenRoadConstruction())
            {
                game.Click(Road);
                // z 7.35 lies in tile 7 (6.5 to 7.5), so the press is on tile (10, 7).
                game.Press(game.ScreenOf(10, 0, 7.35f));
                // Over the road construction window, where tile (10, 11) lies under it.
                game.Release(game.ScreenOf(10, 0, 10.7f));
                // Tile (10, 7) staying grass shows that the release over the window built no road
                // from the press.
                Assert.Equal(LandType.Grass, Game.gameWorld.Map.GetLandType(10, 7));
            }
        }

        [Fact]
        public void ReleaseOnTheMapAfterAPressOnAWindowBuildsNoRoad()
        {
            using (PlayedGame game = StartAndOpenRoadConstruction())
            {
                game.Click(Road);
                // A single click on tile 9 at x 8.65, before the press that starts on the Bus
                // button.
                game.Click(game.ScreenOf(8.65f, 0, 5));
                game.Press(Bus);
                game.Release(game.ScreenOf(12.35f, 0, 5));
                // 12.35 lies in tile 12 (11.5 to 12.5); the tile staying grass shows that the
                // press on the window started no drag for this release to end.
                Assert.Equal(LandType.Grass, Game.gameWorld.Map.GetLandType(12, 5));
            }
        }
    }
}
