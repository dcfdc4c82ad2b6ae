/*
 * Shows one vehicle's orders as a list of radio-button rows and lets the player insert a new order
 * by picking a station. Ticking the GoTo check box runs SelectGoToStation, which sets the
 * station-select tool's OpenWindows to false. Update then polls that tool, and once it holds a
 * selection it adds a row and an Order at the list's selected index, resets the tool, unticks GoTo
 * and sets OpenWindows back to true. Close also sets the flag back to true.
 */
using System.Drawing;
using TTDotNet.Engine.Vehicles;
using TTDotNet.Engine.Create.Tools;
using TTDotNet.Engine.GUI.Buttons;
using TTDotNet.Engine.GUI;

namespace TTDotNet.Engine.GUI.Windows
{
    public class OrdersWindow : Window
    {
        /// <summary>
        /// The vehicle whose Orders are listed and into which new orders are inserted; its Name
        /// titles the window.
        /// </summary>
        private Vehicle vehc;
        /// <summary>
        /// Index of the ListBox in windowControls, taken from the counter when the list box is
        /// added rather than fixed.
        /// </summary>
        private int listboxNum;
        /// <summary>
        /// Index of the GoTo CheckBox in windowControls, which Update reads to test and clear its
        /// Checked state.
        /// </summary>
        private int gotoBox;

        public OrdersWindow(Vehicle vehicle, PointF screenLocation)
            : base()
        {
            vehc = vehicle;
            int buttonHeight = 24, borderWidth = 2, buttonWidth = 64;
            // The width fits seven button-width slots, one square slot and nine borders: 7*64 + 24
            // + 9*2 = 490. The height is 200.
            this.MinimumSize = new SizeF(7 * buttonWidth + buttonHeight + 9 * borderWidth, 200);

            float width = this.MinimumSize.Width, height = this.MinimumSize.Height;

            // The window starts at screenLocation with its minimum size, so the layout below works
            // out to 490 by 200.
            SetScreenRectangle(new RectangleF(screenLocation, this.MinimumSize));

            int cnt = 0;

            // A label with empty text and a black texture that covers the whole window area.
            windowControls[cnt++] = new Label(new RectangleF(new PointF(0, 0), new SizeF(width, height)), "", 1f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/black.jpg"), Microsoft.DirectX.Direct3D.DrawTextFormat.Center | Microsoft.DirectX.Direct3D.DrawTextFormat.VerticalCenter);
            windowControls[cnt++] = new CloseButton(new RectangleF(new PointF(borderWidth, borderWidth), new SizeF(buttonHeight, buttonHeight)), Game.textureCacher.LoadTexture("artwork/128/close.jpg"), Game.textureCacher.LoadTexture("artwork/128/closeDown.jpg"), this);
            // The title bar fills the top row to the right of the close button. It starts at x =
            // 24 + 4 = 28 and is 490 - 30 = 460 wide.
            windowControls[cnt++] = new TitleBar(new RectangleF(new PointF(buttonHeight + 2 * borderWidth, borderWidth), new SizeF(width - (buttonHeight + 3 * borderWidth), buttonHeight)), vehc.Name, 15, System.Drawing.Color.White, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"), this);
            // The height left after the title row and the button row, each buttonHeight tall plus
            // borders: 200 - 48 - 8 = 144.
            float listHeight = (height - 2 * buttonHeight - 4 * borderWidth);
            // The item height is passed as listHeight / 5, which is 144 / 5 = 28.8 at minimum
            // size.
            windowControls[cnt++] = new ListBox(new RectangleF(new PointF(borderWidth, buttonHeight + 2 * borderWidth), new SizeF(width - 2 * borderWidth, listHeight)), 24, "", 1, Color.Black, "Arial", listHeight / 5, Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"));
            listboxNum = cnt - 1;

            // Bottom-row button n, counting from 0, sits at x = (n + 1) * 2 + n * 64 and y = 200 -
            // 24 - 2 = 174. So Skip is at 2, Delete at 68 and Transfer at 398.
            windowControls[cnt++] = new GameButton(new RectangleF(new PointF(borderWidth, height - buttonHeight - borderWidth), new SizeF(buttonWidth, buttonHeight)), "Skip", 11, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/yellow.jpg"));
            windowControls[cnt++] = new GameButton(new RectangleF(new PointF(2 * borderWidth + buttonWidth, height - buttonHeight - borderWidth), new SizeF(buttonWidth, buttonHeight)), "Delete", 11, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/yellow.jpg"));
            // Delete, Non-Stop, Full Load, Unload and Transfer are created disabled. Each of these
            // lines marks the control just added, at cnt - 1.
            windowControls[cnt - 1].Disabled = true;
            windowControls[cnt++] = new GameButton(new RectangleF(new PointF(3 * borderWidth + 2 * buttonWidth, height - buttonHeight - borderWidth), new SizeF(buttonWidth, buttonHeight)), "Non-Stop", 11, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/yellow.jpg"));
            windowControls[cnt - 1].Disabled = true;
            windowControls[cnt++] = new CheckBox(new RectangleF(new PointF(4 * borderWidth + 3 * buttonWidth, height - buttonHeight - borderWidth), new SizeF(buttonWidth, buttonHeight)), "GoTo", 11, Color.Black, "Arial", false, Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/yellow.jpg"));
            // SelectGoToStation receives the check box state as its data argument.
            windowControls[cnt - 1].OnControl += new Control.ControlDelegate(SelectGoToStation);
            gotoBox = cnt - 1;
            windowControls[cnt++] = new GameButton(new RectangleF(new PointF(5 * borderWidth + 4 * buttonWidth, height - buttonHeight - borderWidth), new SizeF(buttonWidth, buttonHeight)), "Full Load", 11, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/yellow.jpg"));
            windowControls[cnt - 1].Disabled = true;
            windowControls[cnt++] = new GameButton(new RectangleF(new PointF(6 * borderWidth + 5 * buttonWidth, height - buttonHeight - borderWidth), new SizeF(buttonWidth, buttonHeight)), "Unload", 11, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/yellow.jpg"));
            windowControls[cnt - 1].Disabled = true;
            windowControls[cnt++] = new GameButton(new RectangleF(new PointF(7 * borderWidth + 6 * buttonWidth, height - buttonHeight - borderWidth), new SizeF(buttonWidth, buttonHeight)), "Transfer", 11, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/yellow.jpg"));
            windowControls[cnt - 1].Disabled = true;

            // The resize handle takes the bottom-right square at (490 - 26, 174) = (464, 174),
            // just right of Transfer, which ends at 462.
            windowControls[cnt++] = new ResizeButton(new RectangleF(new PointF(width - buttonHeight - borderWidth, height - borderWidth - buttonHeight), new SizeF(buttonHeight, buttonHeight)), Game.textureCacher.LoadTexture("artwork/128/resize_handle.jpg"), Game.textureCacher.LoadTexture("artwork/128/resize_handle_down.jpg"), this);

            ListBox lb = windowControls[listboxNum] as ListBox;
            float itemHeight = lb.ItemHeight;
            // Adds one row per existing order, in the order of Orders. Each row holds a single
            // radio button sized to the row and labelled with the destination station's name.
            foreach (Order ord in vehc.Orders)
            {
                ListableItem li = lb.AddItem();
                RadioButton rb = new RadioButton(1, new RectangleF(new PointF(0, 0), new SizeF(li.Area.Width, li.Area.Height)), ord.DestinationStation.Name, 14, Color.Black, "Arial", false, false, Game.textureCacher.LoadTexture("artwork/colours/dark_spring_green.jpg"), Game.textureCacher.LoadTexture("artwork/colours/white.jpg"));
                li.AddControl(rb);
            }
        }

        public override void Update()
        {
            // The insert runs only while Game.toolbox reports the StationSelect tool as active.
            if (Game.toolbox.IsActive(ToolType.StationSelect))
            {
                StationSelectTool tool = Game.toolbox.GetTool(ToolType.StationSelect) as StationSelectTool;
                // OpenWindows is false only while a GoTo is checked, so a selection made without
                // GoTo is left alone, and only the window whose GoTo is checked takes it.
                if (tool.Selected != null && !tool.OpenWindows && (windowControls[gotoBox] as CheckBox).Checked)
                {
                    ListBox lb = windowControls[listboxNum] as ListBox;
                    // The same index goes to both the list and the vehicle, so row i keeps showing
                    // order i after the insert.
                    int selID = lb.SelectedItem;
                    // The new row and the new order go in at the currently selected index.
                    ListableItem li = lb.AddItemAt(selID);
                    // An order picked this way starts with OrderType.None.
                    Order ord = new Order(tool.Selected, OrderType.None);
                    vehc.AddOrderAt(ord, selID);
                    RadioButton rb = new RadioButton(1, new RectangleF(new PointF(0, 0), new SizeF(li.Area.Width, li.Area.Height)), ord.DestinationStation.Name, 14, Color.Black, "Arial", false, false, Game.textureCacher.LoadTexture("artwork/colours/dark_spring_green.jpg"), Game.textureCacher.LoadTexture("artwork/colours/white.jpg"));
                    li.AddControl(rb);
                    // Unticking GoTo and setting OpenWindows to true make the condition above
                    // false, so one pick inserts one order.
                    tool.Reset();
                    (windowControls[gotoBox] as CheckBox).Checked = false;
                    tool.OpenWindows = true;
                }
            }
        }

        /// <summary>
        /// Called with the check box state as data; the cast throws InvalidCastException if data is
        /// not a boxed bool. OpenWindows is always set to the opposite of that state.
        /// </summary>
        void SelectGoToStation(object data, object tag)
        {
            bool value = (bool)data;
            if (value)
            {
                (Game.toolbox.GetTool(ToolType.StationSelect) as StationSelectTool).OpenWindows = false; // Enable station selection
            }
            else
            {
                (Game.toolbox.GetTool(ToolType.StationSelect) as StationSelectTool).OpenWindows = true; // Disable station selection
            }
        }

        /// <summary>
        /// Without this, closing the window while GoTo is ticked would leave OpenWindows false.
        /// </summary>
        public override void Close()
        {
            (Game.toolbox.GetTool(ToolType.StationSelect) as StationSelectTool).OpenWindows = true;
            base.Close();
        }
    }
}
