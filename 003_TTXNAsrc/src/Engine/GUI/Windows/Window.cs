using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using TTXNA.src.Engine.Exceptions;
using TTXNA.src.Util;
using TTXNA.src.Engine.Input;
using TTXNA.src.Engine.Controls;

namespace TTXNA.src.Engine.GUI.Windows
{
	/// <summary>
	/// A generic Window for the game
	/// </summary>
	public class Window
	{
		private GUIManager parent;
		protected RectangleF screenRectangle;
		protected Vector2 minimumSize;
		protected Dictionary<int, Control> windowControls;
		protected bool isHidden;
		bool alwaysOnTop;

		public Window(GUIManager parent)
		{
			this.parent = parent;
			windowControls = new Dictionary<int, Control>();

			screenRectangle = new RectangleF();
			minimumSize = Vector2.One;
		}

		/// <summary>
		/// Getter for Window's size/location
		/// </summary>
		public RectangleF Area
		{
			get { return screenRectangle; }
		}

		/// <summary>
		/// Setter/Getter for Window's minimum size
		/// </summary>
		public Vector2 MinimumSize
		{
			get { return minimumSize; }
			set { minimumSize = value; }
		}

		/// <summary>
		/// Resizes the window's width/height by a factor
		/// </summary>
		/// <param name="widthScale">The factor to scale the width by</param>
		/// <param name="heightScale">The factor to scale the height by</param>
		public virtual void ResizeByFactor(float widthScale, float heightScale)
		{
		}

		/// <summary>
		/// Resizes the window so that it is the specified width/height
		/// </summary>
		/// <param name="width">Target width</param>
		/// <param name="height">Target height</param>
		public virtual bool ResizeTo(float width, float height)
		{
			float widthScale = width / screenRectangle.Width;
			float heightScale = height / screenRectangle.Height;

			// don't allow the window to get smaller than the minimum width/height
			if (width < MinimumSize.X)
				widthScale = 1;
			if (height < MinimumSize.Y)
				heightScale = 1;

			// Controls scale by the ratio of new to old size, e.g. width 200 to 300 gives 1.5.
			foreach (Control c in windowControls.Values)
				c.ResizeBy(widthScale, heightScale);

			screenRectangle.Width *= widthScale;
			screenRectangle.Height *= heightScale;
			return true;
		}

		/// <summary>
		/// Moves the window the specified distance
		/// </summary>
		/// <param name="right"></param>
		/// <param name="down"></param>
		public virtual void MoveBy(float right, float down)
		{
			screenRectangle.X += right;
			screenRectangle.Y += down;
		}

		/// <summary>
		/// Set the window's screen rectangle
		/// </summary>
		/// <param name="rect"></param>
		protected void SetScreenRectangle(RectangleF rect)
		{
			screenRectangle = rect;
		}

		/// <summary>
		/// Check if point is inside the window
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool Contains(Point point)
		{
			return screenRectangle.Contains(point);
		}

		/// <summary>
		/// Renders the window
		/// </summary>
		public virtual void Render()
		{
			// Hidden windows skip drawing only; they still receive mouse input. Controls draw
			// relative to the window's top-left corner.
			if (!isHidden)
				foreach (Control c in windowControls.Values)
					c.Render(screenRectangle.Location);
		}

		/// <summary>
		/// Handles mouse input, which is adjusted for the window's position
		/// </summary>
		/// <param name="mouse"></param>
		/// <returns></returns>
		public bool MouseHandler(MouseData mouse)
		{
			MouseData d = mouse;
			Point cursor = mouse.CursorLocation;
			bool AnyItemHasFocusHandledEvent = false;
			if (Contains(mouse.CursorLocation))
			{
				foreach (Control c in windowControls.Values)
				{
					// Control coordinates are local to the window, e.g. cursor (150, 80) over a
					// window at (100, 50) becomes (50, 30).
					d.CursorLocation = new Point(cursor.X - (int)screenRectangle.X, cursor.Y - (int)screenRectangle.Y);
					AnyItemHasFocusHandledEvent = c.MouseHandler(d) || AnyItemHasFocusHandledEvent;
				}

				return true;
			}
			else
			{
				// Controls still see input outside the window, but the window reports it as not
				// handled.
				foreach (Control c in windowControls.Values)
				{
					d.CursorLocation = new Point(cursor.X - (int)screenRectangle.X, cursor.Y - (int)screenRectangle.Y);
					c.MouseHandler(d);
				}
			}

			return false;
		}

		/// <summary>
		/// Closes the window
		/// </summary>
		public virtual void Close()
		{
			// Controls are disposed before the window is removed from the GUI manager.
			foreach (Control c in windowControls.Values)
				c.Dispose();

			parent.CloseWindow(this);
		}

		/// <summary>
		/// Makes the window invisible, but still active
		/// </summary>
		public void Hide()
		{
			isHidden = true;
		}

		/// <summary>
		/// Makes the window visible again
		/// </summary>
		public void Show()
		{
			isHidden = false;
		}

		/// <summary>
		/// Updates the window
		/// </summary>
		public virtual void Update()
		{

		}

		/// <summary>
		/// Setter/Getter for whether the window should always be on top
		/// </summary>
		public bool AlwaysOnTop
		{
			get { return alwaysOnTop; }
			set { alwaysOnTop = value; }
		}
	}
}
