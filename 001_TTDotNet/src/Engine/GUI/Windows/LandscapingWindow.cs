/*
 * Builds the landscaping window and ties its buttons to the shared Landscaping tool. The
 * constructor lays out a background, a close button, a title bar and a radio group of four image
 * buttons: lower, raise, level and dynamite. The lower and raise buttons are wired to handlers.
 * Selecting one of them enables the tool in Game.toolbox and sets its mode, and deselecting it
 * disables the tool and sets the mode to None. Closing the window also disables the tool.
 */
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using TTDotNet.Engine.Create.Tools;
using TTDotNet.Engine.GUI.Buttons;

namespace TTDotNet.Engine.GUI.Windows
{
    public class LandscapingWindow : Window
    {
        /// <summary>
        /// Sizes in pixels: bSize is a tool button's side, cSize is the close button's side and the
        /// title bar's height, and border is the gap around controls.
        /// </summary>
        int bSize = 48;
        int cSize = 24;
        int border = 2;

        public LandscapingWindow(PointF screenLocation)
        {

            // With the field values, the window is 7*48 + 8*2 = 352 wide and 24 + 48 + 3*2 = 78
            // high. That gives one row for the title bar and one for the buttons, each framed by
            // borders.
            int wSize = 7 * bSize + 8 * border;
            int hSize = cSize + bSize + 3 * border;
            
            SetScreenRectangle(new RectangleF(screenLocation, new SizeF(wSize, hSize)));

            int i = 0;
            // windowControls is filled in order through i; this first label spans the whole window
            // as a background.
            windowControls[i++] = new Label(new RectangleF(new PointF(0, 0), new SizeF(wSize, hSize)), "",
                1f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/dark_spring_green.jpg"), DrawTextFormat.Center | DrawTextFormat.VerticalCenter);
            windowControls[i++] = new CloseButton(new RectangleF(new PointF(border, border), new SizeF(cSize, cSize)),
                Game.textureCacher.LoadTexture("artwork/128/close.jpg"), Game.textureCacher.LoadTexture("artwork/128/closeDown.jpg"), this);
            // The title bar starts after the close button at 24 + 4 = 28 and is 352 - 30 = 322
            // wide, so it ends one border short of the right edge.
            windowControls[i++] = new TitleBar(new RectangleF(new PointF(cSize + 2 * border, border), new SizeF(wSize - (cSize + 3 * border), cSize)), "Landscaping", 14f, Color.White, "Arial",
                Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"), this);

            RadioGroup r = new RadioGroup();
            // The group goes into windowControls, while the buttons are added to the group rather
            // than to the window.
            windowControls[i++] = r;

            int g = 0;
            // Button n (counting from 1) sits at x = n*border + (n-1)*bSize, which gives 2, 52,
            // 102 and 152, all at y = cSize + 2*border = 28.
            RadioButton rb = new RadioButton(1, new RectangleF(new PointF(border, cSize + 2 * border), new SizeF(bSize,bSize)), "",
                1f, Color.Black, "Arial", false, true,
                Game.textureCacher.LoadTexture("artwork/128/landscape_lower.jpg"), Game.textureCacher.LoadTexture("artwork/128/landscape_lower_down.jpg"));
            rb.OnControl += new Control.ControlDelegate(SetToLower);
            r.Add(g++, rb);
            rb = new RadioButton(1, new RectangleF(new PointF(2 * border + bSize, cSize + 2 * border), new SizeF(bSize, bSize)), "",
                1f, Color.Black, "Arial", false, true,
                Game.textureCacher.LoadTexture("artwork/128/landscape_raise.jpg"), Game.textureCacher.LoadTexture("artwork/128/landscape_raise_down.jpg"));
            rb.OnControl += new Control.ControlDelegate(SetToRaise);
            r.Add(g++, rb);
            rb = new RadioButton(1, new RectangleF(new PointF(3 * border + bSize*2, cSize + 2 * border), new SizeF(bSize, bSize)), "",
                1f, Color.White, "Arial", false, true,
                Game.textureCacher.LoadTexture("artwork/128/landscape_level.jpg"), Game.textureCacher.LoadTexture("artwork/128/landscape_level_down.jpg"));
            r.Add(g++, rb);
            rb = new RadioButton(1, new RectangleF(new PointF(4 * border + bSize*3, cSize + 2 * border), new SizeF(bSize, bSize)), "", 
                1f, Color.Black, "Arial", false, true, 
                Game.textureCacher.LoadTexture("artwork/128/dynamite.jpg"), Game.textureCacher.LoadTexture("artwork/128/dynamite_down.jpg"));
            r.Add(g++, rb);

        }

        void SetToRaise(object data, object tag)
        {
            // data carries the button's state change, and states other than Selected and
            // Deselected are ignored. The result of the as-cast is used directly, so the tool
            // registered under ToolType.Landscaping must be a LandscapingTool.
            if ((ControlStateChange)data == ControlStateChange.Selected)
            {
                Game.toolbox.ChangeToolStatus(ToolType.Landscaping, true);
                (Game.toolbox.GetTool(ToolType.Landscaping) as LandscapingTool).ActiveTool = LandscapingType.Raise;
            }
            else if ((ControlStateChange)data == ControlStateChange.Deselected)
            {
                Game.toolbox.ChangeToolStatus(ToolType.Landscaping, false);
                (Game.toolbox.GetTool(ToolType.Landscaping) as LandscapingTool).ActiveTool = LandscapingType.None;
            }
        }

        void SetToLower(object data, object tag)
        {
            if ((ControlStateChange)data == ControlStateChange.Selected)
            {
                Game.toolbox.ChangeToolStatus(ToolType.Landscaping, true);
                (Game.toolbox.GetTool(ToolType.Landscaping) as LandscapingTool).ActiveTool = LandscapingType.Lower;
            }
            else if ((ControlStateChange)data == ControlStateChange.Deselected)
            {
                Game.toolbox.ChangeToolStatus(ToolType.Landscaping, false);
                (Game.toolbox.GetTool(ToolType.Landscaping) as LandscapingTool).ActiveTool = LandscapingType.None;
            }
        }

        /// <summary>
        /// Unlike the raise and lower handlers, this switches only the mode and leaves the tool's
        /// enabled status unchanged.
        /// </summary>
        void SetToLevel(int controlID, object data)
        {
            if ((ControlStateChange)data == ControlStateChange.Selected)
            {
                (Game.toolbox.GetTool(ToolType.Landscaping) as LandscapingTool).ActiveTool = LandscapingType.Level;
            }
            else if ((ControlStateChange)data == ControlStateChange.Deselected)
            {
                (Game.toolbox.GetTool(ToolType.Landscaping) as LandscapingTool).ActiveTool = LandscapingType.None;
            }
        }

        public override void Close()
        {
            // The tool is disabled before the base close so that landscaping does not stay active
            // once the window is gone.
            Game.toolbox.ChangeToolStatus(ToolType.Landscaping, false);
            base.Close();
        }
    }
}
