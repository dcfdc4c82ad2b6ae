// Stand-in for Managed DirectX 1.1 (DirectInput mouse and keyboard). Own code written from the callers in
// 001_TTDotNet, not the original. A device reads the window given to SetCooperativeLevel through that
// window's Windows Forms events, plus Control.MouseButtons for the buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
    public static class SystemGuid
    {
        public static readonly Guid Mouse = new Guid("6F1D2B60-D5A0-11CF-BFC7-444553540000");
        public static readonly Guid Keyboard = new Guid("6F1D2B61-D5A0-11CF-BFC7-444553540000");
    }

    [Flags]
    public enum CooperativeLevelFlags { Exclusive = 1, NonExclusive = 2, Foreground = 4, Background = 8, NoWindowsKey = 16 }

    public enum DeviceClass { All = 0, Device = 1, Pointer = 2, Keyboard = 3, GameControl = 4 }
    public enum EnumDevicesFlags { AllDevices = 0, AttachedOnly = 1 }

    /// <summary>DirectInput key codes (keyboard scan codes).</summary>
    public enum Key
    {
        /// <summary>
        /// This stub defines only these keys. DirectInput's Key enum names many more scan codes,
        /// such as the numeric keypad and the keys between the main block and the keypad.
        /// </summary>
        Escape = 1, D1 = 2, D2 = 3, D3 = 4, D4 = 5, D5 = 6, D6 = 7, D7 = 8, D8 = 9, D9 = 10, D0 = 11,
        Back = 14, Tab = 15, Q = 16, W = 17, E = 18, R = 19, T = 20, Y = 21, U = 22, I = 23, O = 24, P = 25,
        Return = 28, LeftControl = 29, A = 30, S = 31, D = 32, F = 33, G = 34, H = 35, J = 36, K = 37, L = 38,
        LeftShift = 42, Z = 44, X = 45, C = 46, V = 47, B = 48, N = 49, M = 50, RightShift = 54, LeftAlt = 56, Space = 57,
        F1 = 59, F2 = 60, F3 = 61, F4 = 62, F5 = 63, F6 = 64, F7 = 65, F8 = 66, F9 = 67, F10 = 68, F11 = 87, F12 = 88,
        RightControl = 157, RightAlt = 184, UpArrow = 200, LeftArrow = 203, RightArrow = 205, DownArrow = 208
    }

    public struct DeviceInstance
    {
        public Guid InstanceGuid { get; set; }
        public string InstanceName { get; set; }
    }

    public class DeviceList : IEnumerable
    {
        private readonly List<DeviceInstance> devices;
        internal DeviceList(List<DeviceInstance> devices) { this.devices = devices; }
        public int Count { get { return devices.Count; } }
        public IEnumerator GetEnumerator() { return devices.GetEnumerator(); }
    }

    public static class Manager
    {
        /// <summary>The system mouse and keyboard; this stand-in reads no game controllers.</summary>
        public static DeviceList GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            List<DeviceInstance> list = new List<DeviceInstance>();
            if (deviceClass == DeviceClass.All || deviceClass == DeviceClass.Pointer)
                list.Add(new DeviceInstance { InstanceGuid = SystemGuid.Mouse, InstanceName = "Mouse" });
            if (deviceClass == DeviceClass.All || deviceClass == DeviceClass.Keyboard)
                list.Add(new DeviceInstance { InstanceGuid = SystemGuid.Keyboard, InstanceName = "Keyboard" });
            return new DeviceList(list);
        }
    }

    /// <summary>Button bytes are 0x80 while held: [0] left, [1] right, [2] middle. X, Y, Z are the moves since the last read.</summary>
    public struct MouseState
    {
        private readonly byte[] buttons;

        internal MouseState(int x, int y, int z, byte[] buttons) : this()
        {
            X = x; Y = y; Z = z;
            this.buttons = buttons;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }

        public byte[] GetMouseButtons() { return buttons != null ? (byte[])buttons.Clone() : new byte[8]; }
    }

    public struct JoystickState
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
    }

    public class KeyboardState
    {
        private readonly HashSet<Key> held;
        internal KeyboardState(HashSet<Key> held) { this.held = new HashSet<Key>(held); }
        public bool this[Key key] { get { return held.Contains(key); } }
    }

    public class Device : IDisposable
    {
        private readonly bool isMouse;
        private Control window;
        private MouseButtons buttonsHeld;
        private Point? lastPosition;
        private int moveX, moveY, moveZ;
        private readonly HashSet<Key> keysHeld = new HashSet<Key>();

        /// <summary>SystemGuid.Mouse or SystemGuid.Keyboard.</summary>
        public Device(Guid deviceGuid)
        {
            if (deviceGuid == SystemGuid.Mouse) isMouse = true;
            else if (deviceGuid != SystemGuid.Keyboard)
                throw new ArgumentException("This stand-in has only the system mouse and keyboard.", "deviceGuid");
        }

        /// <summary>Reads the input of <paramref name="control"/>, the game's window, from its events.</summary>
        public void SetCooperativeLevel(Control control, CooperativeLevelFlags flags)
        {
            // The flags are ignored in this stub. In DirectInput they choose exclusive or
            // non-exclusive access and foreground or background access, and a foreground device
            // loses its input when the window is deactivated.
            Detach();
            window = control;
            if (window == null) return;
            if (isMouse)
            {
                // Handlers go first, so the button already shows held (or released) while the
                // window's own MouseDown/MouseUp handlers run, whenever those were added.
                AddFirst(window, "MouseDown", OnMouseDown);
                AddFirst(window, "MouseUp", OnMouseUp);
                window.MouseMove += OnMouseMove;
                window.MouseWheel += OnMouseWheel;
                window.MouseLeave += OnMouseLeave;
            }
            else
            {
                window.KeyDown += OnKeyDown;
                window.KeyUp += OnKeyUp;
                window.LostFocus += OnLostFocus;
            }
        }

        /// <summary>
        /// Acquire, Unacquire and Poll do nothing in this stub, and state can be read without
        /// calling Acquire. In DirectInput, reading the state of a device that has not been
        /// acquired fails with an error.
        /// </summary>
        public void Acquire() { }
        public void Unacquire() { }
        public void Poll() { }

        public MouseState CurrentMouseState
        {
            get
            {
                if (!isMouse) throw new InvalidOperationException("Not a mouse device.");
                MouseButtons held = buttonsHeld;
                try { held |= Control.MouseButtons; } catch (Exception) { }   // no display: events only
                byte[] bytes = new byte[8];
                MouseButtons[] order = { MouseButtons.Left, MouseButtons.Right, MouseButtons.Middle, MouseButtons.XButton1, MouseButtons.XButton2 };
                for (int i = 0; i < order.Length; i++)
                    if ((held & order[i]) != 0) bytes[i] = 0x80;
                MouseState state = new MouseState(moveX, moveY, moveZ, bytes);
                moveX = moveY = moveZ = 0;
                return state;
            }
        }

        public KeyboardState GetCurrentKeyboardState()
        {
            if (isMouse) throw new InvalidOperationException("Not a keyboard device.");
            return new KeyboardState(keysHeld);
        }

        public void Dispose() { Detach(); }

        private void Detach()
        {
            if (window == null) return;
            window.MouseDown -= OnMouseDown;
            window.MouseUp -= OnMouseUp;
            window.MouseMove -= OnMouseMove;
            window.MouseWheel -= OnMouseWheel;
            window.MouseLeave -= OnMouseLeave;
            window.KeyDown -= OnKeyDown;
            window.KeyUp -= OnKeyUp;
            window.LostFocus -= OnLostFocus;
            window = null;
        }

        /// <summary>Puts the handler in front of those already on the event (Windows Forms keeps them in
        /// Component.Events under a static key of Control); adds it plainly if that cannot be done.</summary>
        private static void AddFirst(Control control, string eventName, MouseEventHandler handler)
        {
            try
            {
                const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
                FieldInfo keyField = typeof(Control).GetField(eventName + "Event", statics) ?? typeof(Control).GetField("Event" + eventName, statics);
                EventHandlerList events = (EventHandlerList)typeof(Component)
                    .GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control, null);
                if (keyField != null && events != null)
                {
                    object key = keyField.GetValue(null);
                    events[key] = Delegate.Combine(handler, events[key]);
                    return;
                }
            }
            catch (Exception) { }
            typeof(Control).GetEvent(eventName).AddEventHandler(control, handler);
        }

        private void Move(Point location)
        {
            if (lastPosition.HasValue)
            {
                moveX += location.X - lastPosition.Value.X;
                moveY += location.Y - lastPosition.Value.Y;
            }
            lastPosition = location;
        }

        private void OnMouseDown(object sender, MouseEventArgs e) { buttonsHeld |= e.Button; Move(e.Location); }
        private void OnMouseUp(object sender, MouseEventArgs e) { buttonsHeld &= ~e.Button; Move(e.Location); }
        private void OnMouseMove(object sender, MouseEventArgs e) { Move(e.Location); }
        private void OnMouseWheel(object sender, MouseEventArgs e) { moveZ += e.Delta; }
        private void OnMouseLeave(object sender, EventArgs e) { lastPosition = null; }

        /// <summary>Key releases after the window lost the focus never reach it, so held keys are dropped.</summary>
        private void OnLostFocus(object sender, EventArgs e) { keysHeld.Clear(); }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            Key? key = ToKey(e.KeyCode);
            if (key.HasValue) keysHeld.Add(key.Value);
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            Key? key = ToKey(e.KeyCode);
            if (key.HasValue) keysHeld.Remove(key.Value);
        }

        private static Key? ToKey(Keys keys)
        {
            switch (keys)
            {
                case Keys.ShiftKey: case Keys.LShiftKey: return Key.LeftShift;
                case Keys.RShiftKey: return Key.RightShift;
                case Keys.ControlKey: case Keys.LControlKey: return Key.LeftControl;
                case Keys.RControlKey: return Key.RightControl;
                case Keys.Menu: case Keys.LMenu: return Key.LeftAlt;
                case Keys.RMenu: return Key.RightAlt;
                case Keys.Left: return Key.LeftArrow;
                case Keys.Right: return Key.RightArrow;
                case Keys.Up: return Key.UpArrow;
                case Keys.Down: return Key.DownArrow;
                case Keys.Return: return Key.Return;
                case Keys.Escape: return Key.Escape;
                case Keys.Back: return Key.Back;
                case Keys.Tab: return Key.Tab;
                case Keys.Space: return Key.Space;
            }
            // Letters, digits (D0-D9) and F1-F12 have the same names in both enums.
            string name = keys.ToString();
            Key key;
            if (name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, out key)) return key;
            return null;
        }
    }
}
