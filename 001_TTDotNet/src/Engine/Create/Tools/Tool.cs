/*
 * Base class for map tools: it holds the game, the tool type and the active and cursor flags, and
 * supplies empty mouse handlers and activation hooks that subclasses such as BuildRoadTool
 * override.
 */
using System;
using System.Drawing;

namespace TTDotNet.Engine.Create.Tools {
    public class Tool {
        protected Game game;
        protected bool toolActive;
        protected bool cursorTool;
        protected ToolType toolType = ToolType.None;

        public Tool(Game game, ToolType toolType) {
            this.game = game;
            this.toolType = toolType;
        }

        public ToolType Type {
            get { return this.toolType; }
        }

        public bool CursorTool {
            get { return this.cursorTool; }
            set { this.cursorTool = value; }
        }

        public bool Active {
            get { return this.toolActive; }
            // Every assignment runs a hook, even when the value is unchanged, so setting false
            // twice calls OnDeactivated twice.
            set {
                this.toolActive = value;
                if (value) {
                    this.OnActivated();
                } else {
                    this.OnDeactivated();
                }
            }
        }

        public virtual void MouseDown(Point mouseLocation, TTDotNet.Engine.ThreeDEngine.GridPickData data) {
        }

        public virtual void MouseUp(Point mouseLocation, TTDotNet.Engine.ThreeDEngine.GridPickData data) {
        }

        public virtual void MouseMove(Point mouseLocation, TTDotNet.Engine.ThreeDEngine.GridPickData data) {
        }

        public virtual void OnActivated() {
        }

        public virtual void OnDeactivated() {
        }
    }
}
