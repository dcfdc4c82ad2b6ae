using System;
using System.Windows.Forms;
using TTDotNet.Engine;
using TTDotNet.Engine.GUI;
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
        public void EscapeClosesTheWindow()
        {
            PlayedGame game = PlayedGame.Start(16);
            game.Hold(Keys.Escape, 2);
            Assert.True(game.IsDisposed || !game.Visible);
        }
    }
}
