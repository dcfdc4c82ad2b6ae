/*
 * Shows a status bar for one company with the current date, the company name and its bank balance.
 * The bar is built from four labels: a black label covering the whole bar, then three grey panels
 * side by side. Update runs each frame from the GUI manager's Render, keeps the bar centred on the
 * bottom edge of the viewport and rewrites the panel texts. The balance turns pink when it is
 * below zero.
 */
using System;
using System.Drawing;

using Microsoft.DirectX.Direct3D;

using TTDotNet.Engine.GUI.Windows;
using TTDotNet.Engine.Companies;

namespace TTDotNet.Engine.GUI
{
    public class ScreenStatusBar : Window
    {
        /// <summary>
        /// Layout is date panel, border, centre panel, border, money panel: 200 + 2 + 400 + 2 + 200
        /// = 804 units.
        /// </summary>
        private const float centreWidth = 400, dateWidth = 200;
        private const float border = 2;

        Companies.Company company;

        float height = 24;

        public ScreenStatusBar( Company company, PointF screenLocation )
        {
            this.company = company;
            // 804 is the total width of the three panels and their two borders.
            float w = 804;

            SetScreenRectangle( new RectangleF( screenLocation, new SizeF( w, height ) ) );
            SetupButtons();
            AlwaysOnTop = true;
        }

        private void SetupButtons()
        {
            SetupRoadConc();
        }


        private void SetupRoadConc()
        {
            int i = 0;
            float w = Game.device.Viewport.Width;
            float h = Game.device.Viewport.Height;
            // Slot 0 is a black label the size of the whole bar; no other label covers the 2-unit
            // gaps between the grey panels.
            windowControls[i++] = new Label( new RectangleF( new PointF( 0, 0 ),
                    new SizeF( screenRectangle.Width, screenRectangle.Height ) ), "", 1f,
                    Color.Black, "Arial",
                    Game.textureCacher.LoadTexture( "artwork/colours/black.jpg" ), DrawTextFormat.Left );

            //date
            windowControls[i++] = new Label( new RectangleF( new PointF( 0, 0 ),
                    new SizeF( dateWidth, height ) ), "", 14f, Color.White, "Arial",
                    Game.textureCacher.LoadTexture( "artwork/colours/ttdGrey.jpg" ), DrawTextFormat.Center );

            //company
            windowControls[i++] = new Label( new RectangleF( new PointF( dateWidth+border, 0 ),
                    new SizeF( centreWidth, height ) ), "",
                    14f, Color.White, "Arial",
                    Game.textureCacher.LoadTexture( "artwork/colours/ttdGrey.jpg" ), DrawTextFormat.Center );

            //money
            windowControls[i++] = new Label( new RectangleF( new PointF( dateWidth + border + centreWidth + border, 0 ),
                    new SizeF( dateWidth, height ) ), "",
                    14f, Color.White, "Arial",
                    Game.textureCacher.LoadTexture( "artwork/colours/ttdGrey.jpg" ), DrawTextFormat.Center );
        }

        private void CreateRoadConcWindow( Object data, Object tag )
        {
            Game.newGUI.OpenNewWindow( new RoadConcWindow( new PointF( 300, 300 ) ) );
        }

        public override void Update()
        {
            //align to bottom centre and update the labels
            screenRectangle.X = Game.device.Viewport.Width/2 - screenRectangle.Width/2;
            // Less the bar height, so its bottom edge meets the bottom of the viewport.
            screenRectangle.Y = Game.device.Viewport.Height - height;

            // Slots 1 to 3 are the date, company and money labels, in the order SetupRoadConc
            // created them.
            windowControls[1].Text = Game.gameWorld.CurrentDate.ToLongDateString();
            windowControls[2].Text = company.Name;
            windowControls[3].Text = "£" + company.BankBalance.ToString();
            // The balance is drawn pink when negative and white otherwise, and the colour is set
            // again on every update.
            if ( company.BankBalance < 0 )
                windowControls[3].FontColor = Color.Pink;
            else
                windowControls[3].FontColor = Color.White;
        }
    }
}
