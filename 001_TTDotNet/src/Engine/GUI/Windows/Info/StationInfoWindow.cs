/*
 * Builds a fixed-layout information window for one station. It holds a background, a close button,
 * and a title bar with the station name. Below these are a list box of waiting cargo, a label
 * naming accepted cargo, and three buttons along the bottom. Update rebuilds the waiting list on
 * each call, keeping the heading row and reusing one cached row per cargo type, whose label text
 * it refreshes.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using Microsoft.DirectX.Direct3D;

using Microsoft.Samples.DirectX.UtilityToolkit;

using TTDotNet.Engine.Industries;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.GUI.Buttons;

using TTDotNet.Util;

namespace TTDotNet.Engine.GUI.Windows.Info
{
    public class StationInfoWindow : Window
    {
        private ListBox waitingLB;
        private Station station;
        private Dictionary<CargoType, ListableItem> listItems;

        /// <summary>
        /// Layout sizes in pixels: cSize is the height of the close button, title bar and bottom
        /// buttons, bWidth the bottom button width, border the gap between controls.
        /// </summary>
        private int cSize = 24;
        private int bWidth = 100;
        private int border = 2;

        private int waitingHeight = 100;
        private int waitingItems = 4;
        private int acceptsHeight = 50;

        public StationInfoWindow(PointF screenLocation, Station station)
        {
            listItems = new Dictionary<CargoType, ListableItem>();

            this.station = station;
            // w = 100*4 + 5*2 = 410 and h = 2*24 + 100 + 50 + 5*2 = 208, room for the title row,
            // waiting list, accepts label and button row with borders between them.
            int w = bWidth * 4 + 5 * border;
            int h = 2 * cSize + waitingHeight + acceptsHeight + 5 * border;

            SetScreenRectangle(new RectangleF(screenLocation, new SizeF(w, h)));

            int count = 0;

            // The background label covers the whole window.
            windowControls[count++] = new Label(new RectangleF(new PointF(0, 0),
                new SizeF(w, h)),
                "", 1.0f, Color.Black, "Arial",
                Game.textureCacher.LoadTexture("artwork/colours/dark_spring_green.jpg"), DrawTextFormat.Center | DrawTextFormat.VerticalCenter);


            //Close button
            windowControls[count++] =
                new Buttons.CloseButton(new RectangleF(new PointF(border, border), new SizeF(cSize, cSize)),
                    Game.textureCacher.LoadTexture("artwork/128/close.jpg"),
                    Game.textureCacher.LoadTexture("artwork/128/closeDown.jpg"),
                    this);

            //Title Bar
            windowControls[count++] =
                new TitleBar(new RectangleF(
                    new PointF(cSize + 2 * border, border),
                    new SizeF(w - (cSize + 3 * border), cSize)),
                    station.Name, 14f, Color.White, "Arial",
                    Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"), this);

            //Controls
            waitingLB =
                new ListBox(new RectangleF(new PointF(border, cSize + 2 * border), new SizeF(w - 2 * border, waitingHeight)), 18f,
                    "", 1f, Color.Black, "Arial", (float)waitingHeight / waitingItems, Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"));
            // Rows are waitingHeight / waitingItems = 100 / 4 = 25 pixels tall, so four fit in the
            // list.
            windowControls[count++] = waitingLB;

            float itemHeight = waitingLB.ItemHeight;
            // Row 0 is the "Waiting:" heading; Update keeps it and rebuilds every row after it.
            ListableItem item = waitingLB.AddItem();
            Label label = new Label(new RectangleF(new PointF(border, 0), new SizeF(item.Area.Width - border, item.Area.Height)), "Waiting:",
                14, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), DrawTextFormat.VerticalCenter | DrawTextFormat.Left);
            item.AddControl(label);

            waitingLB.AlwaysDraw = 1;

            // Rows added here are not recorded in listItems.
            foreach (CargoType cType in station.CargoWaiting.Keys)
            {
                AddNewItem(cType, station.GetAmountWaiting(cType));
            }



            // Example: accepted cargo Coal and Goods gives "Accepts: Coal, Goods"; with none the
            // text stays "Accepts: ".
            string accepts = "Accepts: ";
            for (int i = 0; i < station.Accepts.Count; i++)
            {
                accepts += station.Accepts[i];
                if (i != station.Accepts.Count - 1)
                    accepts += ", ";
            }

            // Placed at y = 24 + 6 + 100 = 130, just below the list box, which spans y 28 to 128.
            windowControls[count++] = new Label(new RectangleF(new PointF(border, cSize + 3 * border + waitingHeight), new SizeF(w - 2 * border, acceptsHeight)),
                    accepts, 14, Color.White, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), DrawTextFormat.Left);


            // The bottom row sits at y = 208 - 24 - 2 = 182, with the buttons starting at x = 2,
            // 104 and 206.
            windowControls[count++] =
                new GameButton(new RectangleF(new PointF(border, h - cSize - border), new SizeF(bWidth, cSize)),
                "Location", 14f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"),
                Game.textureCacher.LoadTexture("artwork/colours/silver.jpg"));
           // count was already incremented, so count - 1 is the button just added.
           windowControls[count - 1].OnControl += new Control.ControlDelegate(StationInfoWindow_OnLocation);

            windowControls[count++] =
                new GameButton(new RectangleF(new PointF(2 * border + bWidth, h - cSize - border), new SizeF(bWidth, cSize)),
                "Ratings", 14f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"),
                Game.textureCacher.LoadTexture("artwork/colours/silver.jpg"));

            windowControls[count++] =
                new GameButton(new RectangleF(new PointF(3 * border + 2 * bWidth, h - cSize - border), new SizeF(bWidth, cSize)),
                "Rename", 14f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"),
                Game.textureCacher.LoadTexture("artwork/colours/silver.jpg"));
            windowControls[count - 1].OnControl += new Control.ControlDelegate(StationInfoWindow_OnRename);
        }

        private void StationInfoWindow_OnLocation(object data, object tag)
        {
        }

        private void StationInfoWindow_OnRename(object data, object tag)
        {
        }

        /// <summary>
        /// Adds a row to the list box itself and returns it, with a right-aligned label showing the
        /// amount rounded down; for example, 12.7 shows as 12 followed by the unit text.
        /// </summary>
        private ListableItem AddNewItem(CargoType type, float amount)
        {
            ListableItem item = waitingLB.AddItem();
            Label label = new Label(new RectangleF(new PointF(border, 0), new SizeF(item.Area.Width - border * 2, item.Area.Height)),
                Math.Floor(amount) + " " + Cargo.GetQuantityAndUnit(type),
                14, Color.White, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), DrawTextFormat.VerticalCenter | DrawTextFormat.Right);
            item.AddControl(label);

            return item;
        }

        /// <summary>
        /// Each call drops every row after the heading, then re-adds one row for each cargo with at
        /// least one whole unit waiting; a cargo at 0.6 is left out until it reaches 1.
        /// </summary>
        public override void Update()
        {
            waitingLB.RemoveFromOnwards(1);
            foreach (CargoType cargo in station.CargoWaiting.Keys)
            {
                if (Math.Floor(station.GetAmountWaiting(cargo)) > 0)
                {
                    // Cached rows are reused, so each cargo keeps one row object across updates.
                    if (listItems.ContainsKey(cargo))
                    {
                        waitingLB.Add(listItems[cargo]);
                    }
                    else
                    {
                        // AddNewItem already adds the new row to the list box, so it only needs
                        // caching here.
                        listItems[cargo] = AddNewItem(cargo, station.GetAmountWaiting(cargo));
                    }
                    // The text is refreshed on every call because a reused row still shows its
                    // previous amount.
                    listItems[cargo].GetControl(0).Text = Math.Floor(station.GetAmountWaiting(cargo)) + " " + Cargo.GetQuantityAndUnit(cargo);
                }

            }
        }
    }
}
