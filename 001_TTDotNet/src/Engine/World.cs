/*
 * Owns the game state (map, scene, companies, towns and a static road network) and advances it in
 * Update. Update turns real elapsed time into game time at a fixed rate, updates companies, towns
 * and land, and moves the calendar forward. Update also counts frames, so FPS reports the count
 * from the last full timer interval. Company numbers are dictionary keys handed out by
 * CreateNewCompany and used by AddVehicle and GetCompany.
 */
using System;
using System.Collections.Generic;
using TTDotNet.Engine.Terrain;
using TTDotNet.Engine.Networks;
using TTDotNet.Util;
using TTDotNet.Engine.Vehicles;
using TTDotNet.Engine.Companies;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine
{
    public class World
    {
        /// <summary>
        /// Game seconds per unit of elapsed timer value: one unit advances the calendar 43200
        /// seconds, which is 12 game hours.
        /// </summary>
        private const float timeFactor = 43200f;

        private AJScene scene;
        private Map worldMap;
        /// <summary>
        /// Static so that other classes reach it as World.roadNetwork; each new World replaces it.
        /// </summary>
        public static DDDRoadNetwork roadNetwork;

        private GameTimer frameTimer, gameTimer;
        private int frames, lastFrames;

        private DateTime worldDate;

        private Dictionary<int, Company> gameCompanies;
        private List<Town> gameTowns;

        private TimeSpan perSecond;

        public World(int width, int length)
        {
            scene = new AJScene();
            worldMap = new Map(width, length);
            gameCompanies = new Dictionary<int, Company>();
            gameTowns = new List<Town>();
            roadNetwork = new DDDRoadNetwork();

            frameTimer = new GameTimer();
            frameTimer.Start();

            gameTimer = new GameTimer();
            gameTimer.Start();

            worldDate = new DateTime(1950, 1, 1);

            SetupWorldMap();
        }

        public void AddVehicle(int playerNumber, Vehicle vehicle)
        {
            gameCompanies[playerNumber].AddVehicle(vehicle);
        }

        public void CreateNewTown(string name, Coordinate coord)
        {
            gameTowns.Add(new Town(name, coord));
        }

        public int CreateNewCompany()
        {
            int number = 0;
            // Picks the lowest unused number: with companies 0, 1 and 3 it returns 2.
            while (gameCompanies.ContainsKey(number))
                number++;

            gameCompanies[number] = new Company(new DateTime(worldDate.Year, 1, 1));
            return number;
        }

        private void SetupWorldMap()
        {
            worldMap.setupGrid();
            scene.AddObject(worldMap.Grid);
        }

        public void Update()
        {
            float elapsed = gameTimer.ElapsedFraction;
            gameTimer.Reset();
            gameTimer.Start();

            // Capping elapsed at 0.1 limits a single update to 0.1 × 43200 = 4320 game seconds (72
            // minutes) after a stall.
            if (elapsed > 0.1f)
                elapsed = 0.1f;

            if (!Paused)
            {
                // The TimeSpan truncates to whole seconds, while worldDate below advances by the
                // untruncated value.
                TimeSpan gameTimePassed = new TimeSpan(0, 0, (int)(elapsed * timeFactor));

                foreach (Company company in gameCompanies.Values)
                    company.Update(elapsed, gameTimePassed);

                foreach (Town town in gameTowns)
                    town.Update(gameTimePassed);

                worldMap.UpdateLand();
                perSecond = perSecond.Add(gameTimePassed);
                worldDate = worldDate.AddSeconds(elapsed * timeFactor);
            }

            // Frames are counted even while paused; once the frame timer passes 1, the count is
            // published to lastFrames, and both the count and perSecond restart.
            frames++;
            if (frameTimer.ElapsedFraction > 1f)
            {
                frameTimer.Reset();
                frameTimer.Start();
                lastFrames = frames;
                frames = 0;
                perSecond = new TimeSpan();
            }
        }

        public Company GetCompany(int num)
        {
            return gameCompanies[num];
        }

        public Map Map
        {
            get { return worldMap; }
        }

        public bool Paused
        {
            // The getter reads the shared Game.paused flag; the setter only stops or restarts the
            // frame timer.
            get { return Game.paused; }
            set
            {
                if (value)
                    frameTimer.Stop();
                else
                    frameTimer.Start();
            }
        }

        public Dictionary<int, Company> Companies
        {
            get { return gameCompanies; }
        }

        public AJScene Scene
        {
            get { return scene; }
        }

        public DDDRoadNetwork RoadNetwork
        {
            get { return roadNetwork; }
        }

        public DateTime CurrentDate
        {
            get { return worldDate; }
        }

        public List<Town> Towns
        {
            get { return gameTowns; }
        }

        public int Width
        {
            get { return worldMap.Width; }
        }

        public int Length
        {
            get { return worldMap.Length; }
        }

        public float FPS
        {
            get { return lastFrames; }
        }
    }
}
