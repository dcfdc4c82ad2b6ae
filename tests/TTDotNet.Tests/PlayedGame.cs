using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX;
using TTDotNet.Engine;
using TTDotNet.Engine.ThreeDEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TTDotNet.Tests
{
    /// <summary>
    /// The game as Program starts it, from the exe's folder, played through the form's own
    /// mouse and keyboard events and the Idle event that drives its frames.
    /// </summary>
    public class PlayedGame : Game
    {
        private PlayedGame(string mapSize) : base(mapSize) { }

        public static PlayedGame Start(int mapSize)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "001_TTDotNet")))
                dir = Path.GetDirectoryName(dir);
            Environment.CurrentDirectory = Path.Combine(dir, "001_TTDotNet", "bin", "Debug");
            PlayedGame game = new PlayedGame(mapSize.ToString());
            game.Frames(2);
            return game;
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Application.RaiseIdle(EventArgs.Empty);
        }

        public void MoveTo(Point p)
        {
            Cursor.Position = PointToScreen(p);
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
            Frames(1);
        }

        public void Press(Point p, MouseButtons button = MouseButtons.Left)
        {
            MoveTo(p);
            OnMouseDown(new MouseEventArgs(button, 1, p.X, p.Y, 0));
            Frames(1);
        }

        public void Release(Point p, MouseButtons button = MouseButtons.Left)
        {
            MoveTo(p);
            OnMouseUp(new MouseEventArgs(button, 1, p.X, p.Y, 0));
            Frames(1);
        }

        public new void Click(Point p)
        {
            Press(p);
            Release(p);
        }

        public void Hold(Keys key, int frames)
        {
            Focus();
            OnKeyDown(new KeyEventArgs(key));
            Frames(frames);
            OnKeyUp(new KeyEventArgs(key));
        }

        public AJCamera Camera { get { return myCamera; } }

        /// <summary>What the game's own pick finds on the land under a point of the window.</summary>
        public GridPickData Pick(Point p)
        {
            return gameWorld.Scene.PickGrid(p, myCamera);
        }

        /// <summary>Where the camera shows a point of the world, in window coordinates.</summary>
        public Point ScreenOf(float x, float y, float z)
        {
            Vector3 v = Vector3.TransformCoordinate(new Vector3(x, y, z), myCamera.View * myCamera.Projection);
            return new Point((int)((v.X + 1) / 2 * device.Viewport.Width), (int)((1 - v.Y) / 2 * device.Viewport.Height));
        }

        /// <summary>Ends the game as a player does, with Escape; the game closes its window.</summary>
        protected override void Dispose(bool disposing)
        {
            if (!quit)
            {
                quit = true;
                Hold(Keys.Escape, 2);
            }
            base.Dispose(disposing);
        }

        private bool quit;
    }
}
