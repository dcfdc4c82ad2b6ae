using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.DirectX;
using TTDotNet.Engine;
using TTDotNet.Engine.Companies;
using TTDotNet.Engine.Industries;
using TTDotNet.Engine.Networks;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.Vehicles;
using TTDotNet.Util;
using Xunit;

namespace TTDotNet.Tests
{
    /// <summary>The rules the vehicle jobs rest on: orders, route finding, and pay for cargo.</summary>
    public class VehicleRuleTests
    {
        [Fact]
        public void OrderListInsertsBeforeTheIndexAndWrapsAfterTheLast()
        {
            Order a = new Order(null, OrderType.None), b = new Order(null, OrderType.None), c = new Order(null, OrderType.None);
            OrderList orders = new OrderList();
            orders.AddOrder(a);
            orders.AddOrder(b);
            orders.AddOrderAt(c, 1);

            Assert.Equal(new[] { a, c, b }, orders);
            Assert.Equal(2, orders.NextOrderNumber(1));
            Assert.Equal(0, orders.NextOrderNumber(2));
        }

        [Fact]
        public void AStarSetsOffTheShortWayAndEndsWithNoneWhenTheGoalIsNotJoined()
        {
            using (PlayedGame game = PlayedGame.Start(16))
            {
                // A loop from (3,3): the short way along X to (7,3), split by three side roads,
                // and the long way round over (3,1) and (7,1); and a road of its own at (10,10).
                DDDRoadNetwork roads = new DDDRoadNetwork();
                Road(roads, 3, 1, 1, 0, 4);
                Road(roads, 3, 1, 0, 1, 2);
                Road(roads, 3, 3, 1, 0, 4);
                Road(roads, 7, 1, 0, 1, 2);
                for (int x = 4; x <= 6; x++)
                    Road(roads, x, 3, 0, 1, 0);
                Road(roads, 10, 10, 1, 0, 2);
                Func<int, int, int, int, RoadPath> find = (x1, z1, x2, z2) => (RoadPath)typeof(DDDRoadNetwork)
                    .GetMethod("AStarPathFind", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(roads, new object[] { new DDDCoordinate(x1, 0, z1), new DDDCoordinate(x2, 0, z2) });

                Assert.Equal(new DDDCoordinate(4, 0, 3), find(3, 3, 7, 3).Destination.Coordinate);
                Task<RoadPath> none = Task.Run(() => find(3, 3, 10, 10));
                Assert.True(none.Wait(2000));
                Assert.Null(none.Result);
            }
        }

        [Fact]
        public void LoadingAtTheMineAndUnloadingAtThePowerStationPays200AUnit()
        {
            using (PlayedGame game = PlayedGame.Start(16))
            {
                Company company = Game.gameWorld.GetCompany(Game.playerNumber);
                Town town = MineAndPowerStation();
                Station mine = new BusStation(company, "Mine", new Coordinate(10, 2), RotateType.Zero);
                Station power = new BusStation(company, "Power", new Coordinate(10, 12), RotateType.Zero);
                // Ten days of January: 30 a month makes 300 / 31 units, all sent to the mine's station.
                town.Update(TimeSpan.FromDays(10));
                RoadVehicle lorry = new RoadVehicle("Lorry", RoadVehicle.VehicleInfos[2], company, new DateTime(), mine.Location);
                lorry.AddOrder(new Order(mine, OrderType.None));
                lorry.AddOrder(new Order(power, OrderType.None));
                decimal money = company.BankBalance;

                lorry.DoMove(0);
                lorry.SetLocation(power.Location);
                lorry.DoMove(0);

                Assert.Equal(200m * 300 / 31, company.BankBalance - money, 0);
            }
        }

        [Fact]
        public void TheMineSplitsItsCoalEvenlyAndCoalIsDeliveredOnlyToThePowerStation()
        {
            using (PlayedGame game = PlayedGame.Start(16))
            {
                Company company = Game.gameWorld.GetCompany(Game.playerNumber);
                Town town = MineAndPowerStation();
                // Station A sees only the mine; station B, between them, sees both.
                Station a = new BusStation(company, "A", new Coordinate(10, 2), RotateType.Zero);
                Station b = new BusStation(company, "B", new Coordinate(10, 7), RotateType.Zero);

                town.Update(TimeSpan.FromDays(10));
                Assert.Equal(150f / 31, a.GetAmountWaiting(CargoType.Coal), 3);
                Assert.Equal(150f / 31, b.GetAmountWaiting(CargoType.Coal), 3);

                // Coal unloaded at B goes to the power station, not back to the mine to be sent out again.
                b.ReceiveCargoFromVehicle(new List<CargoPacket> { new CargoPacket(new CargoInfo(CargoType.Coal, 10), Game.gameWorld.CurrentDate, Game.gameWorld.Map.GetIndustryOnTile(10, 4)) });
                town.Update(TimeSpan.Zero);
                Assert.Equal(150f / 31, a.GetAmountWaiting(CargoType.Coal), 3);
            }
        }

        [Fact]
        public void ALorryTiltsTheSameWayOnASlopeWhicheverWayItDrivesAlongZ()
        {
            using (PlayedGame game = PlayedGame.Start(16))
            {
                // A road on x = 5 rising from height 0 at z = 4 to 4 at z = 6; halfway up, each
                // lorry stands a little off the road's height of 2, below it going up and above
                // it going down.
                Func<int, int, float, float> tilt = (fromZ, toZ, y) =>
                {
                    RoadVehicle lorry = new RoadVehicle("Lorry", RoadVehicle.VehicleInfos[2], Game.gameWorld.GetCompany(Game.playerNumber), new DateTime(), new Vector3(5, y, 5));
                    lorry.SetNewRoadPath(new RoadPath(new RoadNode(new DDDCoordinate(5, 0, fromZ), RotateType.Zero, RoadPathType.Road), RoadPathType.Road,
                        new RoadNode(new DDDCoordinate(5, 0, toZ), RotateType.Zero, RoadPathType.Road),
                        new List<Vector3> { new Vector3(5, (fromZ - 4) * 2, fromZ), new Vector3(5, (toZ - 4) * 2, toZ) }));
                    lorry.DoMove(0.01f);
                    return lorry.Rotation.X;
                };

                float up = tilt(4, 6, 0.25f);
                Assert.NotEqual(0, up);
                Assert.Equal(up, tilt(6, 4, 0.75f));
            }
        }

        /// <summary>The first town with a coal mine at (10, 4) and a power station at (10, 9).</summary>
        static Town MineAndPowerStation()
        {
            Town town = Game.gameWorld.Towns[0];
            town.AddNewIndustry(new Coordinate(10, 4), RotateType.Zero, IndustryType.Coal_Mine);
            town.AddNewIndustry(new Coordinate(10, 9), RotateType.Zero, IndustryType.Power_Station);
            return town;
        }

        /// <summary>A road from tile (x, z) over length tiles along (dx, dz), as the road tool lays it.</summary>
        static void Road(DDDRoadNetwork roads, int x, int z, int dx, int dz, int length)
        {
            List<DDDCoordinate> tiles = new List<DDDCoordinate>();
            for (int i = 0; i <= length; i++)
                for (int side = (i == 0 || i == length) ? 1 : 2; side > 0; side--)
                    tiles.Add(new DDDCoordinate(x + i * dx, 0, z + i * dz));
            roads.AddRoad(new RoadStrip(tiles, dx == 1 ? RotateType.Ninety : RotateType.Zero));
        }
    }
}
