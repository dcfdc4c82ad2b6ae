/*********************
 * Main Engine Class *
 *********************/

/* Coordinate System
 *                North
 *             -X          -Z
 *                \      /
 *                 \  / 
 *      West -X     \/      +X
 *      ^^      ____/\____        East
 *      ||        /    \
 *      ||       /      \
 *    +Z         +Z      -Z
 *    
 *                |
 *                v
 *            SouthWest
 */

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using Direct3D = Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using Microsoft.DirectX.DirectInput;
using GameLogger = TTDotNet.Debug.GameLogger;
using GUIManager = TTDotNet.Engine.GUI.GUIManager;
using ButtonBar = TTDotNet.Engine.GUI.ButtonBar;
using ScreenStatusBar = TTDotNet.Engine.GUI.ScreenStatusBar;
using TexLoader = TTDotNet.Engine.ThreeDEngine.TexLoader;
using MeshManager = TTDotNet.Engine.ThreeDEngine.MeshManager;
using TextureCacher = TTDotNet.Engine.ThreeDEngine.TextureCacher;
using GridPickData = TTDotNet.Engine.ThreeDEngine.GridPickData;
using AJCamera = TTDotNet.Engine.ThreeDEngine.AJCamera;
using LandscapingTool = TTDotNet.Engine.Create.Tools.LandscapingTool;
using Toolbox = TTDotNet.Engine.Create.Tools.Toolbox;
using ToolType = TTDotNet.Engine.Create.Tools.ToolType;
using StationSelectTool = TTDotNet.Engine.Create.Tools.StationSelectTool;
using RoadDepotTool = TTDotNet.Engine.Create.Tools.RoadDepotTool;
using BusStationTool = TTDotNet.Engine.Create.Tools.BusStationTool;
using Coordinate = TTDotNet.Util.Coordinate;
using DDDCoordinate = TTDotNet.Util.DDDCoordinate;
using Company = TTDotNet.Engine.Companies.Company;
using Vehicle = TTDotNet.Engine.Vehicles.Vehicle;
using IndustryType = TTDotNet.Engine.Industries.IndustryType;

namespace TTDotNet.Engine {
    /// <summary>
    /// Main engine class, drives the rendering engine, updates world state.
    /// </summary>
    public class Game : Form {
        /// <summary>
        /// Compile-time logging switch. When false, the logger is never created, so every use of it
        /// elsewhere is guarded by this flag.
        /// </summary>
        public static bool debug = true;

        public const float heightScale = 4;

        private Random rng = new Random();

        // Old and New Location of the cursor.
        private Coordinate oldCursorLocation;
        private Coordinate newCursorLocation;

        // Game logger that handles the loging of activity
        // in the engine.
        public static GameLogger logger;

        // Just a Test Vehicle
        private Vehicle myVehc;

        // Direct3D presentation parameters;
        private Direct3D.PresentParameters pres;

        // Direct3D management object for the gui
        public static GUIManager newGUI;

        public Direct3D.Texture renderedTo;
        public Direct3D.Surface surface;
        public Direct3D.Surface oldRenderTarget;

        // Main device object
        public static Direct3D.Device device = null;

        // Handle for the mouse devices
        private Device mouse = null;
        private Device wheel = null;

        // keyboard device.
        public static Device keyb = null;
        public static JoystickState wheelState = new JoystickState();

        // Pause indicator, toggled with the middle mouse button.
        public static bool paused = false;

        // Mouse state variable.
        private MouseState state;

        // Mouse buttons
        private byte[] mouseButtons;

        // Tile the cursor is currently over.
        private Coordinate hoverTile;

        // Indicator for closing the application.
        private bool quitting = false;
        // I held down in the last polled frame, so one keystroke toggles wireframe once.
        private bool wireframeKeyHeld = false;

        // True while a frame is due in this Idle event, where PeekMessage is missing.
        private bool renderOnIdle = false;

        // Timer used by the rendering engine.
        private Stopwatch loopTimer;

        private int r = 0;
        private int g = 0;
        private int b = 0;
        private bool redDone = false;
        private bool greenDone = false;
        private bool blueDone = false;
        private int frames = 0;
        public int mouseMoves = 0;

        // Texture Loader, handles loading the textures.
        public static TexLoader texLoader;

        public static LandscapingTool landscaper;

        // Handles the static meshes that are
        // rendered for buildings, structures, etc.
        public static MeshManager meshManager;

        // This handles the caching of the texture for the terrain.
        public static TextureCacher textureCacher;

        // 2D sprite for rendering 2D data.
        public static Direct3D.Sprite guiSprite;

        // Arial size 14 font.
        public static Direct3D.Font arial14;

        // Our toolbox.
        public static Toolbox toolbox;

        // Used for timing the initialization.
        public static Stopwatch texTime;

        // The game world.
        public static World gameWorld;

        // Cameras.
        public static AJCamera myCamera;
        public AJCamera vehcCam;

        // To cycle through the vehicles with a button.
        private Vehicle selected;

        // Key management system...
        private List<Keys> keysPressed;

        // This will hold my playerNumber.
        public static int playerNumber;

        // Used for rendering tooltips... 
        private MouseEventArgs lastMouseEventArgs;

        // True while keyboard input is handled by the gui.
        private bool onTheGui;

        // Graphics object for the window.
        public static Graphics windowGraphic;

        /// <summary>
        /// Constructor that sets up the game.
        /// </summary>
        public Game(string arg) {

            // Creates a new Stopwatch, used for timing the 
            // initialization.
            texTime = new Stopwatch();
            // This stopwatch times the whole initialization. It is paused between toolbox creation
            // and mouse setup, so the elapsed times logged later leave out that gap.
            texTime.Start();

            // Creates a new logger, start timing the initialization
            if (debug) {
                logger = new GameLogger();
                logger.WriteLine("Created new GameLog at " + DateTime.Now + " - "
                    + Environment.UserName);
            }

            // Creates the game window, right here in this constructor...
            Show();
            // Show is called before InitializeComponent so the window handle exists.
            // CreateGraphics and the Direct3D device both need that handle.
            windowGraphic = CreateGraphics();

            if (debug) logger.WriteLine("\r\nInitializeComponent Begins:");
            InitializeComponent();

            keysPressed = new List<Keys>();


            // Gets the presentation parameters ready.
            pres = new Direct3D.PresentParameters();

            // Initializes Graphics for use in creating a device.
            if (debug) logger.WriteLine("\r\nGraphics Initialization Begins:");
            // Presentation parameters must be filled in before InitializeDevice, because the
            // device is created from them.
            InitializeGraphics();

            // Before creation of the device initialize the texture cacher...
            textureCacher = new TextureCacher();

            if (debug) logger.WriteLine("\r\nDevice Initialization Begins:");
            // The device must exist before the toolbox, GUI sprite, font and device event handlers
            // below, since they all take or subscribe to it.
            InitializeDevice();

            // After we get the device, we can load the toolbox
            // because it needs the device
            if (debug) logger.WriteLine("\r\nToolbox Creation Begins:");
            toolbox = new Toolbox(this);

            // Shut off the Stopwatch...
            texTime.Stop();

            // Creates a dummy Coordinate that the cursor
            // will hover over...
            hoverTile = new Coordinate(0, 0);

            // Single MouseEventArgs object that is used to 
            // render tooltips...
            lastMouseEventArgs = new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0);

            // Creates the Mesh Manager
            meshManager = new MeshManager();

            // Initializes the Cursor Locations
            oldCursorLocation = new Coordinate(0, 0);
            newCursorLocation = new Coordinate(0, 0);

            // Creates the Camera. This sets up the viewing perspective
            // of the game.
            myCamera = new AJCamera(Width, Height, false);

            // Sets up Event Listeners for mouse actions
            KeyPress += new KeyPressEventHandler(Game_KeyPress);
            KeyDown += new KeyEventHandler(Game_KeyDown);
            KeyUp += new KeyEventHandler(Game_KeyUp);
            MouseDown += new MouseEventHandler(myMouseDown);
            MouseUp += new MouseEventHandler(myMouseUp);
            MouseMove += new MouseEventHandler(mouseMove);
            MouseWheel += new MouseEventHandler(myMouseWheel);
            // This can only be attached after InitializeDevice has set the static device.
            device.DeviceReset += new EventHandler(device_DeviceReset);
            device.DeviceResizing += new System.ComponentModel.CancelEventHandler(device_DeviceResizing);

            // Restarts the stopWatch...
            texTime.Start();

            if (debug) logger.WriteLine("\r\nMouse Acquisition Begins:");
            // The input devices are acquired with this form as the cooperative window, so the form
            // must already be shown.
            InitializeMouse();

            if (debug) logger.WriteLine("\r\nKeyboard Acquisition Begins:");
            InitializeKeyboard();

            if (debug) logger.WriteLine("\r\nGUI Initialization Begins:");
            InitializeGUI();

            if (debug) logger.WriteLine("\r\nTexture Loader Initialization Begins:");
            texLoader = new TexLoader();

            // Creates a Stopwatch for timing the rendering fps
            loopTimer = new Stopwatch();
            loopTimer.Start();

            if (debug) logger.WriteLine("\r\nWorld Initialization Begins:");
            // arg must be a decimal integer string, because Int32.Parse throws otherwise. It gives
            // both the width and the height of the square world.
            InitializeGame(Int32.Parse(arg));

            if (debug) logger.WriteLine("\r\nRender/Engine Loop Begins:");
            // This only subscribes to Application.Idle. Frames start running once the message loop
            // goes idle.
            StartLoop();

            logger.CloseAndDelete();
        }

        /// <summary>
        /// event handler for when the device is resizing.
        /// </summary>
        private void device_DeviceResizing(object sender, System.ComponentModel.CancelEventArgs e) {
        }

        /// <summary>
        /// Initializes the Scroll Wheel
        /// </summary>
        private void InitializeWheel() {

            // Attaches the first game controller found...
            // Kinda the same as the mouse...
            foreach (
            DeviceInstance wh in
                Manager.GetDevices(DeviceClass.GameControl,
                                   EnumDevicesFlags.AttachedOnly)) {
                // Only the first attached game controller is used. If none is attached, wheel
                // stays null.
                wheel = new Device(wh.InstanceGuid);
                break;
            }
        }

        #region Event Listener Methods

        /// <summary>
        /// Character reporting key press event handler function...
        /// Passes the typed character on to the gui.
        /// </summary>
        private void Game_KeyPress(object sender, KeyPressEventArgs e) {
            // Typed characters go to the gui. If the gui consumes one, camera keys are suspended
            // until every key is released.
            if (newGUI.KeyBoardHandler(keysPressed, e.KeyChar, Convert.ToInt32(e.KeyChar))) {
                onTheGui = true;
            }
        }

        /// <summary>
        /// Key Release Event Handler...
        /// </summary>
        private void Game_KeyUp(object sender, KeyEventArgs e) {
            // Remove this key from the keys pressed list
            // In case its on the gui
            keysPressed.Remove(e.KeyCode);
            // The gui keeps the keyboard while any key is still down. It is released only when the
            // pressed list is empty.
            if (keysPressed.Count == 0) {
                onTheGui = false;
            }
        }

        /// <summary>
        /// Key press event handler...
        /// </summary>
        private void Game_KeyDown(object sender, KeyEventArgs e) {
            // Add's this key to the keys that are pressed
            if (!keysPressed.Contains(e.KeyCode)) {
                // Auto-repeat raises KeyDown again for a held key, so each key is stored only
                // once.
                keysPressed.Add(e.KeyCode);
            }
            // If the key is NOT backspace then pass it to the gui system.
            if (e.KeyCode != Keys.Back) /* Backspace needs to be coded seperately.. */ {
                // '\0' marks a key-down with no character. The key value is carried in the third
                // argument instead.
                if (newGUI.KeyBoardHandler(keysPressed, '\0', e.KeyValue)) {
                    onTheGui = true;
                }
            }
        }

        /// <summary>
        /// Makes sure that when the device crashes/resets itself, the resources
        /// (e.g. textures) get reset...
        /// </summary>
        private void device_DeviceReset(object sender, EventArgs e) {
            try {
                // Reloads resources
                gameWorld.Scene.ReloadResources();
                // After a reset the back buffer may have a new size, so the projection aspect
                // ratio is recomputed from the form size.
                myCamera.ChangeAspectRatio(Width, Height);
            } catch (Direct3D.DeviceLostException) {
                // A lost device is not fatal here. The title shows the current second so repeated
                // failures are visible.
                Text = "Device is lost " + DateTime.Now.Second;
            }
        }
        #endregion

        #region Render/Engine Controls

        /// <summary>
        /// Starts the Rendering/Engine loop to constantly run the
        /// engine.
        /// </summary>
        private void StartLoop() {
            // Start the application loop here
            try {
                Application.Idle += new EventHandler(OnApplicationIdle);
                if (debug) logger.WriteLine("Render/Engine Loop Started Successfully!...");
            } catch (Exception e) {
                CloseOnException(e);
            }
        }

        /// <summary>
        /// Loop is constantly run by the application to update
        /// the rendering...
        /// </summary>
        private void OnApplicationIdle(object sender, EventArgs e) {
            // Frames are rendered back to back only while no window message is waiting. Returning
            // lets Windows Forms process input, after which Idle fires again.
            while (AppStillIdle && !quitting) {
                try {
                    // Only render when the window is not minimized.
                    if (WindowState != FormWindowState.Minimized) {
                        // No frame is drawn or updated while minimized, so world updates stop too.
                        Render();
                    }
                } catch (Exception err) {
                    GameLogger l = new GameLogger(err);
                    // Any exception during a frame is logged and ends the process with exit code
                    // 1.
                    Environment.Exit(1);
                }
            }
            if (quitting) Close();
        }

        /// <summary>
        /// Determines if the application is idle (no messages waiting).
        /// </summary>
        private bool AppStillIdle {
            get {
                try {
                    NativeMethods.Message msg;
                    // Flags 0 leaves the message in the queue, so peeking does not steal it from
                    // the form's message loop.
                    return !NativeMethods.PeekMessage(
                        out
                        msg, IntPtr.Zero, 0, 0, 0);
                } catch (EntryPointNotFoundException) {
                    // No PeekMessage here (Mono): one frame is rendered per Idle event.
                    return renderOnIdle = !renderOnIdle;
                } catch (Exception e) {
                    GameLogger we = new GameLogger(e);
                    return false;
                }
            }
        }
        #endregion

        #region Device/Graphics Initialization

        /// <summary>
        /// Graphical parameters setup...
        /// Basically the device needs this to set itself up correctly.
        /// </summary>
        public bool InitializeGraphics() {
            try {
                pres.Windowed = true;
                pres.SwapEffect = Direct3D.SwapEffect.Discard;
                pres.EnableAutoDepthStencil = true;
                // 24-bit depth with an 8-bit stencil. Render clears the depth buffer to 1.0 each
                // frame.
                pres.AutoDepthStencilFormat = Direct3D.DepthFormat.D24S8;
                pres.MultiSample = Direct3D.MultiSampleType.None;
                if (!pres.Windowed) {
                    pres.BackBufferWidth = 1600;
                    pres.BackBufferHeight = 1200;
                    pres.BackBufferFormat = Direct3D.Format.X8R8G8B8;
                    pres.BackBufferCount = 1;
                    pres.DeviceWindowHandle = Handle;
                    pres.PresentFlag = Direct3D.PresentFlag.DiscardDepthStencil;
                }
                // Presents wait for one vertical retrace, so the frame rate is capped at the
                // display refresh rate.
                pres.PresentationInterval = Direct3D.PresentInterval.One;

                if (debug) logger.WriteLine("Graphics Initialization Completed Successfully after "
                    + texTime.ElapsedMilliseconds + "ms");
                return true;
            } catch (Exception e) {
                CloseOnException(e);
                return false;
            }
        }

        /// <summary>
        /// Initializes the device's interface. This tells 
        /// the graphics card how to render the scene and then present it.
        /// </summary>
        private void InitializeDevice() {

            try {
                // Creates the device from the presentation parameters.
                device = new Direct3D.Device(
                    0,
                    Direct3D.DeviceType.Hardware,
                    this,
                    Direct3D.CreateFlags.HardwareVertexProcessing, pres);

                if (debug) logger.WriteLine("Device Initialization Completed Successfully after "
                    + texTime.ElapsedMilliseconds + "ms");

            } catch (Exception e) {
                CloseOnException(e);
            }
        }
        #endregion

        #region Input Device Initialization

        /// <summary>
        ///  Initializes the mouse input device.
        /// </summary>
        private void InitializeMouse() {
            // Try to attach the mouse.
            try {
                mouse = new Device(SystemGuid.Mouse);
                // Background and NonExclusive let the mouse be read without focus and shared with
                // Windows. Cursor events therefore still arrive through the form.
                mouse.SetCooperativeLevel(this,
                    CooperativeLevelFlags.Background |
                    CooperativeLevelFlags.NonExclusive);

                mouse.Acquire();
                if (debug) logger.WriteLine("Mouse Acquisition Completed Successfully after "
                    + texTime.ElapsedMilliseconds + "ms");

            } catch (Exception e) {
                CloseOnException(e);
            }
        }

        /// <summary>
        /// Initializes the keyboard input device.
        /// </summary>
        protected void InitializeKeyboard() {
            // Attach the keyboard.
            try {
                keyb = new Device(SystemGuid.Keyboard);
                // The keyboard is also read in background mode. That is why myButtonPress checks
                // Focused before acting on keys.
                keyb.SetCooperativeLevel(this,
                    CooperativeLevelFlags.Background |
                    CooperativeLevelFlags.NonExclusive);

                keyb.Acquire();
                if (debug) logger.WriteLine("Keyboard Acquisition Completed Successfully after "
                    + texTime.ElapsedMilliseconds + "ms");
            } catch (Exception e) {
                CloseOnException(e);
            }
        }

        #endregion

        /// <summary>
        /// Initializes the GUI.
        /// </summary>
        private void InitializeGUI() {
            try {
                newGUI = new GUIManager();
                // Initializes the sprite for
                // on screen rendering!
                guiSprite = new Direct3D.Sprite(device);
                // loads up the arial 14 font.
                arial14 = new
                Direct3D.Font(device, new System.Drawing.Font("Arial", 14, FontStyle.Regular));

                // Creates a button bar for the bottom/side
                // of the screen.
                ButtonBar buttonBar = new ButtonBar(new PointF(0, 0));

                // Initializes the button bar...
                newGUI.OpenNewWindow(buttonBar);

                if (debug) logger.WriteLine("GUI Initialization Completed Successfully after "
                    + texTime.ElapsedMilliseconds + "ms");
            } catch (Exception e) {
                CloseOnException(e);
            }
        }
        #region Mouse/Keyboard Control Processing

        /// <summary>
        /// Polls the keyboard state and moves the camera
        /// according to the keys that are held down.
        /// </summary>
        public void myButtonPress() {
            if (!onTheGui) {
                // Only when the window has focus.
                if (Focused) {
                    // The keyboard is polled directly each frame, so held keys move the camera
                    // every frame rather than on key-repeat events.
                    KeyboardState keys = keyb.GetCurrentKeyboardState();
                    // The shifts keys result in faster scrolling...
                    int speed = 1;
                    // Shift = Faster Scroll
                    if (keys[Key.LeftShift] || keys[Key.RightShift])
                        speed = 10;
                    // Left Control/Right Control = Fast Scroll
                    if (keys[Key.RightControl] || keys[Key.LeftControl])
                        speed = 3;

                    // Escape only sets the flag. The idle loop stops at its next check.
                    if (keys[Key.Escape]) {
                        quitting = true;
                    }
                    // Directional movement, standard first person controls...
                    // THE A-W-S-D cluster
                    // A - Strafe Left
                    // W - Move Forwards
                    // S - Move Backwards
                    // D - Strafe Right
                    if (keys[Key.W]) {
                        // Movement per frame is 0.05 times speed: 0.05 normally, 0.5 with Shift,
                        // 0.15 with Control. Control is checked after Shift, so holding both gives
                        // 0.15.
                        myCamera.MoveForward(0.05f * speed);
                    }
                    if (keys[Key.S]) {
                        myCamera.MoveForward(-0.05f * speed);
                    }
                    if (keys[Key.A]) {
                        myCamera.Strafe(-0.05f * speed);
                    }
                    if (keys[Key.D]) {
                        myCamera.Strafe(0.05f * speed);
                    }
                    // Q - Go up
                    // Z - Go Down
                    if (keys[Key.Q]) {
                        myCamera.UpDown(0.05f * speed);
                    }
                    if (keys[Key.Z]) {
                        myCamera.UpDown(-0.05f * speed);
                    }
                    // I - Wireframe Mode
                    if (keys[Key.I] && !wireframeKeyHeld) {
                        if (device.RenderState.FillMode != Direct3D.FillMode.WireFrame) {
                            device.RenderState.FillMode = Direct3D.FillMode.WireFrame;
                        } else {
                            // Restore Fill Mode
                            device.RenderState.FillMode = Direct3D.FillMode.Solid;
                        }
                    }
                    wireframeKeyHeld = keys[Key.I];

                    // LEFT and RIGHT arrow keys adjust the yaw
                    if (keys[Key.LeftArrow]) {
                        // Yaw turns 0.03 per frame and pitch 0.01 per frame, independent of the
                        // Shift and Control speed.
                        myCamera.AdjustYaw(-0.03f);
                    }
                    if (keys[Key.RightArrow]) {
                        myCamera.AdjustYaw(0.03f);
                    }
                    // UP and DOWN arrow keys adjust the pitch
                    if (keys[Key.UpArrow]) {
                        myCamera.AdjustPitch(0.01f);
                    }
                    if (keys[Key.DownArrow]) {
                        myCamera.AdjustPitch(-0.01f);
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the form's mouse move event.
        /// </summary>
        public void mouseMove(object sender, MouseEventArgs e) {

        }

        /// <summary>
        /// Determines what the mouse should do (legacy)
        /// </summary>
        public void myMouseMove() {
            // Poll the device to get the data from the
            // hardware...
            mouse.Poll();
            // Get the state of the mouse device
            MouseState state = mouse.CurrentMouseState;

            // Set the mouseButtons to the corresponding
            // buttons on the mouse...
            mouseButtons = state.GetMouseButtons();

            // The client origin's screen position, negated. Adding it to Cursor.Position converts
            // the screen cursor position into client coordinates.
            Point screenPoint = PointToClient(new Point(0, 0));

            // Test to see if the mouse button is pressed...
            if (mouseButtons[2] == 128) {
                // Rotate the camera around the look axis,
                // computed from the mouse delta-X
                float yaw = (float)(state.X) / 300f;
                // DirectInput reports 0x80 (128) for a pressed button; index 2 is the middle
                // button here and index 1 the right. X and Y are movement deltas since the last
                // read, so a 300-count move turns the camera by 1.
                myCamera.RotateAroundLook(yaw);
            }
            // If the Right Mouse Button is pressed
            if (mouseButtons[1] == 128) {
                // Adjust the camera's yaw and pitch
                float pitch = (float)state.Y / 300f;
                float yaw = (float)state.X / 300f;
                myCamera.AdjustYaw(yaw);
                myCamera.AdjustPitch(pitch);
            }

            // New creation only to update the status of the mouse
            MouseEventArgs arg = new MouseEventArgs(MouseButtons.None, 0, Cursor.Position.X + screenPoint.X, Cursor.Position.Y + screenPoint.Y,
                0);

            // Tests the current state of the mouse and sees
            // if its on the gui...
            if (TestForGUI(state, arg)) {
            }
                // if its not on the gui then
                // highlight the grid for the land system that is...
            else {
                // The grid is picked only when the gui does not claim the cursor, so tools never
                // see hover positions under gui windows.
                GridPickData data = gameWorld.Scene.PickGrid(arg.Location, myCamera);

                // Pass that information to the toolbox
                toolbox.MouseMove(arg.Location, data);
            }
        }

        /// <summary>
        /// Controls how the mousewheel moves...
        /// This is the scroll wheel... you know...
        /// </summary>
        public void myMouseWheel(object sender, MouseEventArgs e) {
            // Get the current state of the mouse
            state = mouse.CurrentMouseState;

            // Zoom the camera if we are not in the GUI
            // This is how the Zoom is computed from the scroll Delta...
            if (!TestForGUI(state, e))
                myCamera.Zoom(e.Delta / 30f);
        }

        /// <summary>
        /// Passes the mouse to the GUI and returns whether
        /// the GUI handled it.
        /// </summary>
        private bool TestForGUI(MouseState state, MouseEventArgs e) {
            // Gets the event location of the mouse...
            Point mousePoint = e.Location;
            // Gets the mouse buttons from the state of the mouse...
            byte[] mouseButtons = state.GetMouseButtons();

            // Converts DirectInput's mouse buttons to bools.
            bool[] trueMouseButtons = new bool[mouseButtons.Length];
            for (int i = 0; i < trueMouseButtons.Length; i++) {
                // Only the exact value 128 counts as pressed.
                trueMouseButtons[i] = (mouseButtons[i] == 128);
            }

            // Return the value of the mouse...
            return newGUI.MouseHandler(mousePoint, trueMouseButtons, e.Delta);
        }

        /// <summary>
        /// Controls the Mouse Down Event.
        /// </summary>
        public void myMouseDown(object sender, MouseEventArgs e) {
            // Sees if the mouse is on the GUI by 
            // testing it...
            state = mouse.CurrentMouseState;
            if (TestForGUI(state, e)) {
            } else {
                // Left click is passed to the Toolbox
                if (e.Button == MouseButtons.Left) {
                    // First we determine where the cursor is located (i.e.) what chunk 
                    // of the map...
                    GridPickData data = gameWorld.Scene.PickGrid(e.Location, myCamera);

                    toolbox.MouseDown(e.Location, data);
                }
            }
            // Pauses the game.
            if (e.Button == MouseButtons.Middle) {
                // Pause toggles on any middle press, even over the gui.
                Game.paused = !Game.paused;
            }
        }

        /// <summary>
        /// Method that controls when the mouse is released from an
        /// action and gives its control back to the toolbox.
        /// </summary>
        public void myMouseUp(object sender, MouseEventArgs e) {
            // Does same thing as the mouseDown event, but for the mouse up action...
            state = mouse.CurrentMouseState;
            if (TestForGUI(state, e)) {
            } else {
                if (e.Button == MouseButtons.Left) {
                    GridPickData data = gameWorld.Scene.PickGrid(e.Location, myCamera);
                    toolbox.MouseUp(e.Location, data);
                }
            }
            if (e.Button == MouseButtons.Middle) {
            }
        }
        #endregion
        #region Render Engine

        /// <summary>
        /// Renders the scene and presents it.
        /// </summary>
        public void Render() {
            // Clearing happens before BeginScene; input is handled next so camera changes apply in
            // this same frame.
            try {
                // Clear the scene...
                device.Clear(Direct3D.ClearFlags.ZBuffer | Direct3D.ClearFlags.Target, Color.Black,
                    1.0f, 0);

                // Begin the scene.
                device.BeginScene();
                // Check the user input
                myButtonPress();
                // Mouse polling runs inside the scene because tool hover handling may draw through
                // the device.
                myMouseMove();

                // Setup the camera affecting the next rendering
                SetupCamera();

                // Update the game world
                gameWorld.Update();

                // Render the game world
                gameWorld.Scene.Render(myCamera);

                // Renders the GUI if there's anything on it...
                guiSprite.Begin(Direct3D.SpriteFlags.DoNotModifyRenderState | Direct3D.SpriteFlags.AlphaBlend);
                device.RenderState.CullMode = Direct3D.Cull.None;
                newGUI.Render();
                guiSprite.End();

                // End the scene...
                device.EndScene();
                // Present the rendered scene...
                device.Present();
            } catch (Direct3D.DeviceLostException) {
                // A lost device (a locked workstation, say) is not fatal: the frame is dropped and
                // the device is reset once it can be, which reloads the resources.
                try {
                    device.Reset(pres);
                } catch (Direct3D.DeviceLostException) {
                    Text = "Device is lost " + DateTime.Now.Second;
                }
            } catch (Exception err) {
                GameLogger l = new GameLogger(err);
                // A failed frame logs the error and exits with code 1.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Sets the world, view and projection transforms from the camera.
        /// </summary>
        protected void SetupCamera() {
            // World is reset to identity so the scene starts from untransformed world space.
            device.Transform.World = Matrix.Identity;
            device.Transform.View = myCamera.View;
            device.Transform.Projection = myCamera.Projection;
        }
        #endregion
        #region Public Game Management Methods
        /// <summary>
        /// Method to get the game world for the purpose of any Game property
        /// determination, such as the seconds elapsed by the game world.
        /// </summary>
        public World World {
            get {
                return gameWorld;
            }
        }

        /// <summary>
        /// Returns the playerNumber to the inquiring gui...
        /// </summary>
        public int PlayerNumber {
            get {
                return playerNumber;
            }
        }

        /// <summary>
        /// Sets up the game world.
        /// </summary>
        public void InitializeGame(int arg) {
            try {
                // Makes the world...
                int maxX = arg;
                int maxY = arg;
                gameWorld = new World(maxX, maxY);

                // Creates the company... needed for anything
                // involving the player...
                playerNumber = gameWorld.CreateNewCompany();

                // Turns on the vehicle select tool
                toolbox.ChangeToolStatus(ToolType.VehicleSelect, true);
                // Turns on the select station tool
                toolbox.ChangeToolStatus(ToolType.StationSelect, true);
                // Configures the select station tools to pop up its window...
                (toolbox.GetTool(ToolType.StationSelect) as StationSelectTool).OpenWindows = true;

                // Generates some random numbers.
                Random r = new Random();
                // Next(n) returns 0 to n-1, so x is in 0..maxX-3 and y in 0..maxY-2. Next throws
                // for a negative bound, which happens when arg is below 2.
                int rand1x = r.Next(maxX - 2);
                int rand1y = r.Next(maxY - 1);
                int rand2x = r.Next(maxX - 2);
                int rand2y = r.Next(maxY - 1);
                int rand3x = r.Next(maxX - 2);
                int rand3y = r.Next(maxY - 1);

                // Gets the PC Company 
                Company pcCompany = gameWorld.GetCompany(playerNumber);

                // Initializes the Status Bar.
                ScreenStatusBar comp = new ScreenStatusBar(pcCompany, new PointF(0, 0));

                // Opens the Status Bar window for use...
                newGUI.OpenNewWindow(comp);

                // Creates a town and some random industries on the landscape
                int cellSize = 12;
                // The town is created first, so Towns[0] below is this town.
                gameWorld.CreateNewTown("Townsville", new Coordinate(10, 10));
                int randInd = 0;
                // The world is split into 12-tile cells, stepping from each cell centre. For arg
                // 24 the centres are 6 and 18 on each axis, giving 4 cells.
                for (int x = cellSize / 2; x < maxX; x += cellSize) {
                    for (int y = cellSize / 2; y < maxY; y += cellSize) {
                        // Select 1 of 5 random industries
                        randInd = r.Next(5);
                        // Each industry sits 2 tiles in from the cell corner. For cell centre 6
                        // that is tile 2, and for centre 18 it is tile 14.
                        gameWorld.Towns[0]
                                 .AddNewIndustry(
                                     new Coordinate(x - cellSize / 2 + 2,
                                                    y - cellSize / 2 + 2), Util.RotateType.Zero,
                                     (IndustryType)randInd);

                        // Build a roadDepot in each cell
                        (toolbox.GetTool(ToolType.RoadDepot) as RoadDepotTool)
                            .BuildRoadDepot(new DDDCoordinate(x, 0, y));

                        // Build a busStation in each cell
                        (toolbox.GetTool(ToolType.BusStation) as BusStationTool)
                            .BuildBusStation(new Coordinate(x - cellSize / 2,
                                                            y - cellSize / 2));
                    }
                }

                if (debug) logger.WriteLine("World Initialization Completed Successfully after "
                    + texTime.ElapsedMilliseconds + "ms");
            } catch (Exception e) {
                CloseOnException(e);
            }
        }
        #endregion

        #region Event Handlers

        private void InitializeComponent() {
            try {
                ClientSize = new Size(1024, 768);
                WindowState = FormWindowState.Maximized;
                if (debug) logger.WriteLine("InitializeComponent Completed Successfully after "
                    + texTime.ElapsedMilliseconds + "ms");
            } catch (Exception e) {
                CloseOnException(e);
            }
        }

        /// <summary>
        /// Logs the exception, informs the user and exits the application.
        /// </summary>
        /// <param name="e">The exception</param>
        public static void CloseOnException(Exception e) {
            // This writes to the log only when debugging; the message box is always shown before
            // exiting.
            if (debug) logger.WriteException(e);
            MessageBox.Show("Error - Please check last GameLog.");
            Environment.Exit(1);
        }
        #endregion

    }

    public class NativeMethods {
        /// <summary>
        /// Win32 message identifier, as PeekMessage fills it in.
        /// </summary>
        public enum WindowMessage : uint { }

        /// <summary>
        /// Field order and types follow the Win32 MSG layout so PeekMessage can fill the struct
        /// through marshaling.
        /// </summary>
        public struct Message {
            public IntPtr hWnd;
            public WindowMessage msg;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public Point p;
        }

        /// <summary>
        /// This skips the unmanaged-code permission stack walk on a call made every loop iteration.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool PeekMessage(out NativeMethods.Message msg, IntPtr hWnd,
            uint messageFilterMin, uint messageFilterMax, uint flags);
    }
}
