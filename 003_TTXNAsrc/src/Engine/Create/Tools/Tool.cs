using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TTXNA.src.Engine.Graphics;

namespace TTXNA.src.Engine.Create.Tools
{
	public class Tool
	{
		protected TTXNAGame game;
		protected bool toolActive = false;
		protected bool cursorTool = false;
		protected ToolType toolType = ToolType.None;

		public Tool(TTXNAGame game, ToolType toolType)
		{
			this.game = game;
			this.toolType = toolType;
		}

		#region properties

		/// <summary>
		/// Type of the tool (ToolType)
		/// </summary>
		public ToolType Type { get { return toolType; } }

		/// <summary>
		/// Cursor tool is a tool that determines the cursor to render based on its current state
		/// </summary>
		public bool CursorTool
		{
			get { return cursorTool; }
			set { cursorTool = value; }
		}

		/// <summary>
		/// Whether the tool is currently active
		/// For events for when the tool is turned on or off, implement OnActivate/OnDeactivate respectively
		/// </summary>
		public bool Active
		{
			get { return toolActive; }
			// The hooks fire on every assignment, even when the value is unchanged. The flag is
			// stored first, so the hooks already see the new state.
			set
			{
				toolActive = value;
				if (value)
					OnActivated();
				else
					OnDeactivated();
			}
		}
		#endregion

		#region events
		/// <summary>
		/// The base tool ignores mouse events; subclasses override only the ones they need.
		/// </summary>
		public virtual void MouseDown(Point mouseLocation, GridPickData data)
		{
		}
		public virtual void MouseUp(Point mouseLocation, GridPickData data)
		{
		}
		public virtual void MouseMove(Point mouseLocation, GridPickData data)
		{
		}

		/// <summary>
		/// Function for when the tool is activated
		/// </summary>
		public virtual void OnActivated()
		{
		}

		/// <summary>
		/// Function for when the tool is deactivated
		/// </summary>
		public virtual void OnDeactivated()
		{
		}
		#endregion
	}
}
