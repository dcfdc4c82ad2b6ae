/*
 * Holds the world's objects. AddObject only queues them, and Update moves the queue into the logic
 * list. For a Map it also builds a TTTerrain mesh, kept as the terrain, then updates every mesh.
 * Render draws the terrain before the other meshes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TTXNA.src.Engine.World;
using TTXNA.src.Engine.Terrain;
using TTXNA.src.Util;

namespace TTXNA.src.Engine.Graphics
{
    public class TTWorld : TTUpdateable, TTRenderable
    {

        private TTTerrain terrain;

        /// <summary>
        /// Objects wait here until the next Update, so a Render before then does not draw them.
        /// </summary>
        private List<GameObject> pending = new List<GameObject>();

        private List<TTObject> meshObjects = new List<TTObject>();
        private List<GameObject> logicObjects = new List<GameObject>();


        public TTWorld()
        {
        }

        public void AddObject(GameObject obj)
        {
            pending.Add(obj);
        }

        public void Update(GameTime gameTime)
        {
            // Moving queued objects first lets a Map added since the last frame get its terrain
            // updated in this same call.
            AddNewObjects();

            for (int i = 0; i < meshObjects.Count; i++)
            {
                meshObjects[i].Update(gameTime);
            }
        }

        private void AddNewObjects()
        {
            foreach (GameObject go in pending)
            {
                logicObjects.Add(go);
                if (go is Map)
                {
                    // A later Map replaces the terrain field, but its earlier mesh stays in
                    // meshObjects.
                    terrain = new TTTerrain((Map)go);
                    meshObjects.Add(terrain);
                }
            }
            // Cleared after the loop so each queued object is moved once.
            pending.Clear();
        }

        public void Render(TTCamera camera)
        {
            // The terrain is drawn first, and not again from meshObjects; before any Map is added
            // there is none.
            if (terrain != null) terrain.Render(camera);

            for (int i = 0; i < meshObjects.Count; i++)
            {
                if (meshObjects[i] != terrain) meshObjects[i].Render(camera);
            }
        }

        public TTTerrain TerrainMesh
        {
            get
            {
                return terrain;
            }
        }


    }
}
