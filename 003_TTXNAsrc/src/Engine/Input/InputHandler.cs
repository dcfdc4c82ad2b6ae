using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TTXNA.src.Util;
using TTXNA.src.Engine.Create.Tools;
using TTXNA.src.Engine.World;
using TTXNA.src.Engine.Graphics;

namespace TTXNA.src.Engine.Input
{
	public class InputHandler : TTUpdateable
	{
		private TTXNAGame game;
		private Toolbox toolbox;

		private TTInput gameInput;

		private MouseState onRMB;

		/// <summary>
		/// The landscaping tool is switched on at startup, so the R and L keys below have a tool to
		/// configure.
		/// </summary>
		public InputHandler(TTXNAGame game)
		{
			this.game = game;
			gameInput = new TTInput();
			toolbox = new Toolbox(game);

			toolbox.ChangeToolStatus(ToolType.Landscaping, true);
		}

		public void Update(GameTime gameTime)
		{
			// Must run first so the old and new keyboard and mouse states used below belong to
			// this frame.
			gameInput.Update(gameTime);

			HandleKeyboard(gameTime);
			HandleMouse(gameTime);
		}

		/// <summary>
		/// Handles keyboard input
		/// </summary>
		/// <param name="gameTime"></param>
		private void HandleKeyboard(GameTime gameTime)
		{
			KeyboardState oldState = gameInput.Keyboard.OldState;
			KeyboardState newState = gameInput.Keyboard.NewState;

			// Fires only on the frame the key goes down, not on every frame it is held.
			if (newState.IsKeyDown(Keys.R) && oldState.IsKeyUp(Keys.R))
				(toolbox.GetTool(ToolType.Landscaping) as LandscapingTool).ActiveTool = LandscapingType.Raise;
			if (newState.IsKeyDown(Keys.L) && oldState.IsKeyUp(Keys.L))
				(toolbox.GetTool(ToolType.Landscaping) as LandscapingTool).ActiveTool = LandscapingType.Lower;
		}

		private void HandleMouse(GameTime gameTime)
		{
			MouseState oldState = gameInput.Mouse.OldState;
			MouseState newState = gameInput.Mouse.NewState;

			MouseData data = new MouseData();
			data.CursorLocation = new Point(newState.X, newState.Y);
			data.LeftMouseButtonDown = newState.LeftButton == ButtonState.Pressed;
			data.RightMouseButtonDown = newState.RightButton == ButtonState.Pressed;
			data.MiddleMouseButtonDown = newState.MiddleButton == ButtonState.Pressed;
			data.ScrollWheelDelta = newState.ScrollWheelValue - oldState.ScrollWheelValue;

			// if the GUI is handling the input, don't do anything.
			if (!UpdateGUI(data, gameTime))
			{
				UpdateCamera(gameTime);

				HandleToolbox(HandlePicking(gameTime));
			}
		}

		private void HandleToolbox(GridPickData gpd)
		{
			Point mouseLocation = new Point(gameInput.Mouse.NewState.X, gameInput.Mouse.NewState.Y);

			toolbox.MouseMove(mouseLocation, gpd);

			// Tools get MouseDown on every frame the button is held and MouseUp on every frame it
			// is released, so they must tolerate repeats.
			if (gameInput.Mouse.NewState.LeftButton == ButtonState.Pressed)
				toolbox.MouseDown(mouseLocation, gpd);
			else
				toolbox.MouseUp(mouseLocation, gpd);
		}

		private GridPickData HandlePicking(GameTime gameTime)
		{
			Vector2 position = new Vector2(gameInput.Mouse.NewState.X, gameInput.Mouse.NewState.Y);

			if (TTXNAGame.graphicsWorld.TerrainMesh != null)
			{
				Ray ray = CalculateCursorRay(position, game.Camera.Projection, game.Camera.View);
				return TTXNAGame.graphicsWorld.TerrainMesh.Pick(ray);
			}

			return new GridPickData(Coordinate.Invalid, Coordinate.Invalid, RotateType.Invalid);
		}

		public Ray CalculateCursorRay(Vector2 position, Matrix projectionMatrix, Matrix viewMatrix)
		{
			// create 2 positions in screenspace using the cursor position. 0 is as
			// close as possible to the camera, 1 is as far away as possible.
			Vector3 nearSource = new Vector3(position, 0f);
			Vector3 farSource = new Vector3(position, 1f);

			// use Viewport.Unproject to tell what those two screen space positions
			// would be in world space. we'll need the projection matrix and view
			// matrix. We also need a world matrix, which can just be identity.
			Vector3 nearPoint = game.GraphicsDevice.Viewport.Unproject(nearSource, projectionMatrix, viewMatrix, Matrix.Identity);
			Vector3 farPoint = game.GraphicsDevice.Viewport.Unproject(farSource, projectionMatrix, viewMatrix, Matrix.Identity);

			// find the direction vector that goes from the nearPoint to the farPoint
			// and normalize it....
			Vector3 direction = farPoint - nearPoint;
			direction.Normalize();

			// and then create a new ray using nearPoint as the source.
			return new Ray(nearPoint, direction);
		}

		private bool UpdateGUI(MouseData data, GameTime gameTime)
		{
			return game.GUI.MouseHandler(data);
		}

		/// <summary>
		/// Update the camera based on mouse and keyboard input
		/// </summary>
		/// <param name="gameTime"></param>
		private void UpdateCamera(GameTime gameTime)
		{
			MouseState newState = gameInput.Mouse.NewState;
			MouseState oldState = gameInput.Mouse.OldState;

			TTCamera camera = game.Camera;

			// Mouse
			if (newState.RightButton == ButtonState.Pressed)
			{
				game.IsMouseVisible = false;
				// On the press frame the cursor position is stored as an anchor; afterwards the
				// offset from it turns the camera and the cursor is warped back, so each frame's
				// offset is only that frame's movement.
				if (oldState.RightButton == ButtonState.Released)
				{
					onRMB = newState;
				}
				else
				{
					int horizontal = newState.X - onRMB.X;
					int vertical = newState.Y - onRMB.Y;

					camera.AdjustYaw(horizontal);
					camera.AdjustPitch(vertical);

					Microsoft.Xna.Framework.Input.Mouse.SetPosition(onRMB.X, onRMB.Y);
				}
			}
			else
			{
				game.IsMouseVisible = true;
			}

			// Gamepad (XBox Controller Supported)
			camera.MoveForward(GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y * 3f);
			camera.Strafe(GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X * 3f);
			camera.AdjustYaw(GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.X);
			camera.AdjustPitch(-GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.Y);
			// Both triggers apply every frame: right raises, left lowers, and pressing both
			// equally cancels out.
			camera.UpDown(GamePad.GetState(PlayerIndex.One).Triggers.Right);
			camera.UpDown(-GamePad.GetState(PlayerIndex.One).Triggers.Left);

			// Keyboard
			KeyboardState keyState = Keyboard.GetState();
			// Keyboard steps are a fixed 5 units per frame, not scaled by elapsed time.
			if (keyState.IsKeyDown(Keys.W))
				camera.MoveForward(5f);
			if (keyState.IsKeyDown(Keys.S))
				camera.MoveForward(-5f);
			if (keyState.IsKeyDown(Keys.A))
				camera.Strafe(-5f);
			if (keyState.IsKeyDown(Keys.D))
				camera.Strafe(5f);
			if (keyState.IsKeyDown(Keys.Q))
				camera.UpDown(5f);
			if (keyState.IsKeyDown(Keys.Z))
				camera.UpDown(-5f);

			// Update Camera
			camera.Update(gameTime);
		}
	}
}
