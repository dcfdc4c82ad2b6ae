using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Linq;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TTDotNet.Engine;
using TTDotNet.Engine.Companies;
using TTDotNet.Engine.Create.Tools;
using TTDotNet.Engine.GUI.Windows;
using TTDotNet.Engine.Industries;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.Terrain;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.Vehicles;
using TTDotNet.Util;
using Xunit;

namespace TTDotNet.Tests
{
    /// <summary>
    /// The vehicle jobs, played through the depot, vehicle and orders windows and clicks on the
    /// map. The route lies on land raised one step: station A (8,7) by a coal mine faces +X onto
    /// a road over (9,7) and (10,7) to station B (11,7) by a power station, which faces -X; the
    /// depot (9,8) faces -Z onto a stub of road at (9,7).
    /// </summary>
    public class VehicleTests
    {
        // Windows open at fixed places: the depot's window at (200, 200), its New Vehicles window
        // 200 further (dragged up by 300 here), a vehicle's window at (150, 150) and its orders
        // window at (700, 700) (dragged up by 500 here).
        static readonly Point NewVehicles = new Point(271, 329), StatusBar = new Point(356, 431);

        [Fact]
        public void BuyingTheSecondModelChargesItsCostAndAddsItToTheFleet()
        {
            using (PlayedGame game = PlayedGame.Start(32))
            {
                Company company = Game.gameWorld.GetCompany(Game.playerNumber);
                decimal money = company.BankBalance;
                VehicleInfo second = RoadVehicle.VehicleInfos[1];

                Vehicle bought = Buy(game, 6, 6, 1);

                Assert.Same(second, bought.VehicleInformation);
                Assert.InRange(money - company.BankBalance, second.Cost, second.Cost + 1);
            }
        }

        [Fact]
        public void ClickedVehiclesOrdersWindowAddsStationsInTheOrderShown()
        {
            using (PlayedGame game = PlayedGame.Start(32))
            {
                BuildRoute(game);
                Vehicle lorry = Buy(game, 9, 8, 2);
                Station a = Game.gameWorld.Map.GetStationOnTile(8, 7), b = Game.gameWorld.Map.GetStationOnTile(11, 7);

                GiveOrders(game, lorry);

                // Each new row goes in above the selected first row, so B then A shows A, B.
                Assert.Equal(new[] { a, b }, lorry.Orders.Select(o => o.DestinationStation));

                // Dragged 400 to the left, where the whole window shows, its resize handle is
                // dragged in past the window's smallest size, which leaves it at that size.
                OrdersWindow window = ConstructionTests.OpenWindows().OfType<OrdersWindow>().Single();
                SizeF smallest = window.Area.Size;
                Drag(game, new Point(800, 214), new Point(400, 214));
                Drag(game, new Point(776, 386), new Point(676, 336));
                Assert.Equal(smallest, window.Area.Size);

                // With a second vehicle's orders window open, GoTo checked in the lorry's window
                // gives the station picked to the lorry alone.
                Vehicle other = new RoadVehicle("Other", RoadVehicle.VehicleInfos[2], Game.gameWorld.GetCompany(Game.playerNumber), new DateTime(), lorry.Location);
                Game.newGUI.OpenNewWindow(new OrdersWindow(other, new PointF(700, 700)));
                game.Click(new Point(532, 386));
                game.Click(At(game, 11, 7));
                Assert.Equal(3, lorry.Orders.Count());
                Assert.Empty(other.Orders);
            }
        }

        [Fact]
        public void LorryCarriesCoalToThePowerStationAndTheMoneyRises()
        {
            using (PlayedGame game = PlayedGame.Start(32))
            {
                BuildRoute(game);
                Vehicle lorry = Buy(game, 9, 8, 2);
                GiveOrders(game, lorry);
                Company company = Game.gameWorld.GetCompany(Game.playerNumber);
                decimal money = company.BankBalance;

                game.Click(StatusBar);

                Assert.True(FramesUntil(game, () => company.BankBalance > money, 8));
            }
        }

        [Fact]
        public void TurnedLorryIsClickedWhereItStandsAndItsStatusBarStopsAndStartsIt()
        {
            using (PlayedGame game = PlayedGame.Start(32))
            {
                BuildRoute(game);
                Vehicle lorry = Buy(game, 9, 8, 2);
                GiveOrders(game, lorry);
                game.Click(StatusBar);
                game.Click(new Point(164, 164));
                Assert.True(FramesUntil(game, () => lorry.Rotation.Y == 270, 3));

                // Its back, heading -X, where the camera sees it off the box it would be unturned.
                Vector3 at = lorry.Location;
                game.Click(game.ScreenOf(at.X + 0.2f, at.Y + 0.05f, at.Z));
                game.Click(StatusBar);
                at = lorry.Location;
                game.Frames(30);
                Assert.Equal(at, lorry.Location);

                // Turned where it stands, it is drawn turned.
                lorry.RotateTo(new Vector3(0, 90, 0));
                game.Frames(1);
                VertexBuffer drawn = (VertexBuffer)typeof(AJMeshH).GetField("instanceRotationBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lorry.Mesh.Mesh);
                using (BinaryReader rotation = new BinaryReader(drawn.Lock(0, 16, LockFlags.ReadOnly)))
                {
                    rotation.ReadSingle();
                    Assert.Equal(Math.PI / 2, rotation.ReadSingle(), 4);
                }

                game.Click(StatusBar);
                game.Frames(30);
                Assert.NotEqual(at, lorry.Location);
            }
        }

        /// <summary>Where the camera shows a point on the land.</summary>
        static Point At(PlayedGame game, float x, float z)
        {
            return game.ScreenOf(x, Game.gameWorld.Map.GetTileMaxHeight((int)Math.Round(x), (int)Math.Round(z)) / Game.heightScale, z);
        }

        static void Drag(PlayedGame game, Point from, Point to)
        {
            game.Press(from);
            game.MoveTo(to);
            game.Release(to);
        }

        static void Use(ToolType tool, Action use)
        {
            Game.toolbox.ChangeToolStatus(tool, true);
            use();
            Game.toolbox.ChangeToolStatus(tool, false);
        }

        static bool FramesUntil(PlayedGame game, Func<bool> done, double seconds)
        {
            Stopwatch time = Stopwatch.StartNew();
            while (!done() && time.Elapsed.TotalSeconds < seconds)
                game.Frames(1);
            return done();
        }

        /// <summary>
        /// Raises the land, places the two industries as the world does, and builds the stations,
        /// the road and the depot with the game's tools.
        /// </summary>
        static void BuildRoute(PlayedGame game)
        {
            for (int x = 4; x <= 15; x++)
                for (int z = 4; z <= 12; z++)
                    Game.gameWorld.Map.EditLand(new CornerHeight(x, z, 1));
            game.Frames(1);
            Game.gameWorld.Towns[0].AddNewIndustry(new Coordinate(6, 9), RotateType.Zero, IndustryType.Coal_Mine);
            Game.gameWorld.Towns[0].AddNewIndustry(new Coordinate(12, 8), RotateType.Zero, IndustryType.Power_Station);

            BusStationTool stations = (BusStationTool)Game.toolbox.GetTool(ToolType.BusStation);
            Use(ToolType.BusStation, () =>
            {
                stations.SetRotation(RotateType.Ninety);
                game.Click(At(game, 8, 7));
                stations.SetRotation(RotateType.TwoSeventy);
                game.Click(At(game, 11, 7));
            });
            Use(ToolType.Road, () =>
            {
                Drag(game, At(game, 8.7f, 7), At(game, 10.3f, 7));
                Drag(game, At(game, 9, 7.3f), At(game, 9, 7.3f));
            });
            Use(ToolType.RoadDepot, () => Drag(game, At(game, 9, 8), At(game, 9, 7)));
        }

        /// <summary>Buys the model in the given row of the New Vehicles window of the depot on (x, z).</summary>
        static Vehicle Buy(PlayedGame game, int x, int z, int row)
        {
            game.Click(At(game, x, z));
            game.Click(NewVehicles);
            Drag(game, new Point(600, 414), new Point(600, 114));
            game.Click(new Point(552, 142 + 29 * row));
            game.Click(new Point(494, 559));
            game.Click(new Point(414, 114));
            game.Click(new Point(214, 214));
            foreach (Vehicle bought in Game.gameWorld.GetCompany(Game.playerNumber).Fleet)
                return bought;
            return null;
        }

        /// <summary>
        /// Clicks the vehicle standing in its depot, opens its orders and picks B, then A, with GoTo.
        /// </summary>
        static void GiveOrders(PlayedGame game, Vehicle vehicle)
        {
            game.Click(game.ScreenOf(vehicle.Location.X, vehicle.Location.Y + 0.05f, vehicle.Location.Z));
            game.Click(new Point(568, 357));
            Drag(game, new Point(800, 714), new Point(800, 214));
            foreach (Point station in new[] { At(game, 11, 7), At(game, 8, 7) })
            {
                game.Click(new Point(932, 386));
                game.Click(station);
            }
        }
    }
}
