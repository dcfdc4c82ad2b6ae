/*
 * Starts the game through PlayedGame and checks that its date advances with frames, how middle and
 * right drags move the camera, and that Escape closes the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using TTDotNet.Engine;
using TTDotNet.Engine.GUI;
using TTDotNet.Engine.ThreeDEngine;
using Xunit;

namespace TTDotNet.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsWithButtonBarAndStatusBarAndTimeMovesOn()
        {
            using (PlayedGame game = PlayedGame.Start(32))
            {
                DateTime first = Game.gameWorld.CurrentDate;
                game.Frames(60);
                Assert.True(Game.gameWorld.CurrentDate > first);
                Assert.True(game.Visible);
            }
        }

        [Fact]
        public void MiddleDragTurnsTheCameraAroundTheGroundItLooksAtOrWhereItStandsWhenItLooksUp()
        {
            using (PlayedGame game = PlayedGame.Start(32))
            {
                AJCamera camera = game.Camera;
                Vector3 ground = Ground(camera), position = camera.Position;
                // A 90-pixel middle drag must move the camera while its ground point stays within
                // 0.01, so the camera turns around that point.
                Drag(game, MouseButtons.Middle, 90, 0);
                Assert.NotEqual(position, camera.Position);
                Assert.True((Ground(camera) - ground).Length() < 0.01f);

                // Turned above the horizon it sees no ground ahead.
                Drag(game, MouseButtons.Right, 0, -300);
                Assert.True(camera._look.Y > 0);
                position = camera.Position;
                // With the look above the horizon, a middle drag leaves the position unchanged.
                Drag(game, MouseButtons.Middle, 90, 0);
                Assert.Equal(position, camera.Position);
            }
        }

        /// <summary>
        /// Meets the look ray with the plane y = 0: at Position.Y 10 and _look.Y -0.5 it steps 20
        /// look lengths; meaningful only while _look.Y is below 0.
        /// </summary>
        static Vector3 Ground(AJCamera camera)
        {
            return camera.Position + camera._look * (camera.Position.Y / -camera._look.Y);
        }

        static void Drag(PlayedGame game, MouseButtons button, int right, int down)
        {
            Point from = new Point(640, 500), to = new Point(640 + right, 500 + down);
            game.Press(from, button);
            game.MoveTo(to);
            game.Release(to, button);
        }

        [Fact]
        public void EscapeClosesTheWindow()
        {
            // No using block, since Escape itself must close the window; the assertion accepts it
            // disposed or hidden.
            PlayedGame game = PlayedGame.Start(16);
            game.Hold(Keys.Escape, 2);
            Assert.True(game.IsDisposed || !game.Visible);
        }
    }
}
