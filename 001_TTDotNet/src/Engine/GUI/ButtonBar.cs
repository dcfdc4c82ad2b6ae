/*
 * Builds a 64 by 64 always-on-top window holding a single image button with normal and pressed
 * road textures. Pressing the button queues a new RoadConcWindow at (300, 300) through the GUI
 * manager.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

using TTDotNet.Engine.GUI.Windows;

namespace TTDotNet.Engine.GUI
{
    public class ButtonBar : Window
    {
        public ButtonBar( PointF screenLocation )
        {
            // The bar is sized to exactly fit the one 64 by 64 button placed at its origin.
            this.SetScreenRectangle( new RectangleF( screenLocation, new SizeF( 64, 64 ) ) );
            SetupButtons();
            // Always-on-top windows are drawn in the GUI manager's second render pass, above
            // ordinary windows.
            AlwaysOnTop = true;
        }

        private void SetupButtons()
        {
            SetupRoadConc();
        }


        private void SetupRoadConc()
        {
            int i = 0;
            windowControls[i++] = new GameButton( new RectangleF(
                new PointF( 0, 0 ),
                new SizeF( 64, 64 ) ),
                "", 1f, Color.Black, "Arial",
                Game.textureCacher.LoadTexture( "artwork/128/Road.jpg" ),
                Game.textureCacher.LoadTexture( "artwork/128/Road_down.jpg" ) );
            // Slot 0 is the button just created by the post-increment.
            windowControls[0].OnControl += new Control.ControlDelegate( CreateRoadConcWindow );
        }

        private void CreateRoadConcWindow( Object data, Object tag )
        {
            Game.newGUI.OpenNewWindow( new RoadConcWindow( new PointF( 300, 300 ) ) );
        }
    }
}
