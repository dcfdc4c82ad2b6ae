using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TTDotNet.Engine.ThreeDEngine;

namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    #region Delegates

    /// <summary>
    /// The ref flag lets a handler report back whether the message should go on to further
    /// processing.
    /// </summary>
    public delegate IntPtr WndProcCallback(IntPtr hWnd,
        NativeMethods.WindowMessage msg,
        IntPtr wParam,
        IntPtr lParam,
        ref Boolean NoFurtherProcessing);

    /// <summary>
    /// eventId tells the callback which timer fired.
    /// </summary>
    public delegate void TimerCallback(uint eventId);

    #endregion

    #region CachedTexture

    /// <summary>
    /// Cached Texture
    /// </summary>
    struct CachedTexture
    {
        public string Source;
        public int Width;
        public int Height;
        public int Depth;
        public int MipLevels;
        public Microsoft.DirectX.Direct3D.Usage Usage;
        public Microsoft.DirectX.Direct3D.Format Format;
        public Microsoft.DirectX.Direct3D.Pool Pool;
        public Microsoft.DirectX.Direct3D.ResourceType Type;
    }

    #endregion

    #region Match Options

    /// <summary>
    /// IgnoreInput is zero, so a default MatchOptions ignores every input setting.
    /// </summary>
    public enum MatchType : int
    {
        IgnoreInput = 0,
        PreserveInput,
        ClosestToInput
    }

    /// <summary>
    /// Holds one match rule for each device setting.
    /// </summary>
    public struct MatchOptions
    {
        public MatchType AdapterOrdinal;
        public MatchType DeviceType;
        public MatchType Windowed;
        public MatchType AdapterFormat;
        public MatchType VertexProcessing;
        public MatchType Resolution;
        public MatchType BackBufferFormat;
        public MatchType BackBufferCount;
        public MatchType MultiSample;
        public MatchType SwapEffect;
        public MatchType DepthFormat;
        public MatchType StencilFormat;
        public MatchType PresentFlags;
        public MatchType RefreshRate;
        public MatchType PresentInterval;
    }

    #endregion

    #region CachedEffect

    /// <summary>
    /// Cached Effect
    /// </summary>
    struct CachedEffect
    {
        public string Source;
        public Microsoft.DirectX.Direct3D.ShaderFlags Flags;
    }

    #endregion

    #region Dialog system enums

    /// <summary>
    /// Control types
    /// </summary>
    public enum ControlType : int
    {
        /// <summary>
        /// This is a separate enum from TTDotNet.Engine.GUI.ControlType, so files that import both
        /// namespaces must qualify the name.
        /// </summary>
        StaticText,
        Button,
        CheckBox,
        RadioButton,
        ComboBox,
        Slider,
        ListBox,
        EditBox,
        Scrollbar
    }

    /// <summary>
    /// Ties an element to a control type and to an index within that type.
    /// </summary>
    public struct ElementHolder
    {
        public ControlType ControlType;
        public uint ElementIndex;
        public Element Element;
    }

    public enum ControlState : int
    {
        /// Normal Control Display State
        Normal = 0,

        /// Disabled Control Display State
        Disabled,

        /// Hidden Control Display State
        Hidden,

        /// Focused Control Display State
        Focus,

        /// Mouse Over Control Display State
        MouseOver,

        /// Pressed Control Display State
        Pressed,

        /// <summary>
        /// The states run from 0 in order, so LastState equals the count of states (6) and can size
        /// per-state arrays.
        /// </summary>
        LastState
    }

    /// <summary>
    /// TimerCallback is invoked through the callback field. IsEnabled gates the timer.
    /// </summary>
    public struct TimerData
    {
        public TimerCallback callback;
        public float TimeoutInSecs;
        public float Countdown;
        public Boolean IsEnabled;
    }

    public struct ComboBoxItem
    {
        public string ItemText;
        public object ItemData;
        public System.Drawing.Rectangle ItemRect;
        public Boolean IsItemVisible;
    }

    #region ListBox

    public struct ListBoxItem
    {
        public string ItemText;
        public object ItemData;
        public System.Drawing.Rectangle ItemRect;
        public Boolean IsItemSelected;
    }

    /// <summary>
    /// SingleSelection is zero and so is the default style.
    /// </summary>
    public enum ListBoxStyle : int
    {
        SingleSelection = 0,
        Multiselection
    }

    #endregion
    
    #endregion

    #region EnumDepthStencilMultisampleConflict struct

    public struct EnumDepthStencilMultisampleConflict
    {
        public Microsoft.DirectX.Direct3D.DepthFormat DepthStencilFormat;
        public Microsoft.DirectX.Direct3D.MultiSampleType MultisampleType;
    }

    #endregion

    #region Interfaces shared between Samples and Framework

    /// <summary>
    /// All EnumDeviceSettingsCombo iteration functions must implement this interface
    /// </summary>
    public interface IDeviceCreation
    {
        /// <summary>
        /// Call back for when a device is created
        /// </summary>
        bool IsDeviceAcceptable(Microsoft.DirectX.Direct3D.Caps caps, Microsoft.DirectX.Direct3D.Format adapterFormat, Microsoft.DirectX.Direct3D.Format backBufferFormat, bool isWindowed);

        /// <summary>
        /// Call back for when a device needs settings to be set
        /// </summary>
        void ModifyDeviceSettings(DeviceSettings settings, Microsoft.DirectX.Direct3D.Caps caps);
    }
    
    #endregion

    #region DeviceEvents

    /// <summary>
    /// Device events
    /// </summary>
    public enum DeviceEvents : int
    {
        /// <summary>
        /// ResetDevice is zero. The rest follow in order.
        /// </summary>
        ResetDevice = 0,

        LostDevice,

        CreateDevice,

        DestroyDevice,

        InitialCreateDevice,

        InitialResetDevice
    }

    /// <summary>
    /// Device Event call back delegate
    /// </summary>
    public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);
    
    #endregion

    #region IFrameworkCallback

    /// <summary>
    /// All user programs must implement this interface, IFramework callbacks then 
    /// notify the user program when various events happen.
    /// </summary>
    public interface IFrameworkCallback
    {
        /// <summary>
        /// Framework notifies your app about a frame move event (For example situations where the app might be paused)
        /// </summary>
        void OnFrameMove(Microsoft.DirectX.Direct3D.Device device, double totalTime, float elapsedTime);

        /// <summary>
        /// Framework notifies your app about a frame render event
        /// </summary>
        void OnFrameRender(Microsoft.DirectX.Direct3D.Device device, double totalTime, float elapsedTime);
    }
    
    #endregion

    #region CameraKeys enum

    /// <summary>
    /// The camera move keys enum
    /// </summary>
    public enum CameraKeys : byte
    {
        StrafeLeft = 0,
        StrafeRight,
        MoveForward,
        MoveBackward,
        MoveUp,
        MoveDown,
        Reset,
        ControlDown,
        /// <summary>
        /// MaxKeys (8) counts the real keys. Unknown is 0xFF, outside that range, so it can't
        /// collide.
        /// </summary>
        MaxKeys,
        Unknown = 0xFF
    }
    
    #endregion

    #region MouseButtonMask enum

    /// <summary>
    /// Mouse button mask
    /// </summary>
    [Flags]
    public enum MouseButtonMask : byte
    {
        /// <summary>
        /// Each button is one bit, so masks combine with |. Wheel is 8.
        /// </summary>
        None = 0,
        Left = 1 << 0,
        Middle = 1 << 1,
        Right = 1 << 2,
        Wheel = 1 << 3
    }
    
    #endregion
}
