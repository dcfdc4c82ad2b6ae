using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Font = Microsoft.DirectX.Direct3D.Font;

namespace TTDotNet.Engine.GUI
{
    /// <summary>
    /// Base for on-screen controls: tracks hover, press and focus from polled mouse state, holds
    /// size and text layout, and raises OnControl with Data and Tag. Derived controls override the
    /// empty virtual hooks.
    /// </summary>
    public abstract class Control
    {
        //Control ID
        protected int _id = 0;
        protected string _text = string.Empty;
        //Control position
        protected Rectangle _hotspot = new Rectangle();
        //Control state
        protected ControlState _controlState = ControlState.Normal;
        //Allignment
        protected TextAlign _textAlign = TextAlign.Left;

        //Format used when drawing the text
        protected DrawTextFormat textFormat = DrawTextFormat.Center | DrawTextFormat.VerticalCenter;
        //Rectangle for the text
        protected RectangleF _textRect = new Rectangle();

        //Regular UP texture
        protected TTDotNet.Engine.ThreeDEngine.GameTexture textureUp = null;
        //Size of the control
        protected RectangleF _size = new Rectangle();
        //Is the control disabled
        protected bool _disabled = false;
        //Does the control have focus
        protected bool _hasFocus = false;
        //Is the mouse down
        protected bool _mouseDown = false;
        //Has the mouse entered the control and then up
        protected bool _enteredUp = false;
        //Control depth
        protected int _zDepth = 0;
        //User data
        protected object _data;
        //User tag
        protected object _tag;
        //Has a touch down point been recorded
        protected bool _hasTouchDownPoint = false;
        //Touch point
        protected Point _touchDownPoint = new Point();

        //3D settings
        protected Matrix spriteTransform;
        /// <summary>
        /// Top-left of the control in screen pixels. SetSize copies it into _size, so hit testing
        /// follows the position.
        /// </summary>
        protected PointF _position = new PointF();
        /// <summary>
        /// Position divided by the sprite scale, because the sprite transform multiplies it back.
        /// With X = 100 and widthScale = 2, this holds 50 and draws at 100.
        /// </summary>
        protected Vector3 _renderPosition = new Vector3();
        protected Vector3 _center;

        //Settings for the Font
        //Font system
        protected System.Drawing.Font systemFont;
        //Own font
        protected Font _font;
        //3D Mesh
        protected Mesh font3D;
        //Is the font multi line
        protected bool isMultiLine = false;
        //Font size
        protected float _fontSize = 12.0f;
        //Font name
        protected string _fontName = string.Empty;
        //Color for when control is deselected
        protected Color _fontColorDeselected = Color.White;
        //Font color
        protected Color _fontColor = Color.White;
        //Color for when control is selected
        protected Color _fontColorSelected = Color.White;

        /// <summary>
        /// Listeners get the control's Data and Tag, not the control itself.
        /// </summary>
        public delegate void ControlDelegate(object data, object tag);
        public event ControlDelegate OnControl;
        private int _panelID = 0;

        //Width and height scale
        private float widthScale;
        private float heightScale;

        #region Construction
        public Control()
        {
            // Every flag starts cleared, so the first MouseHandler call sees no press in progress.
            _panelID = 0;
            _controlState = ControlState.Normal;
            _textRect = new Rectangle();
            //Start with all flags cleared
            _disabled = false;
            _hasFocus = false;
            _hasTouchDownPoint = false;
            _mouseDown = false;
            _enteredUp = false;
        }
        #endregion

        #region Input
        //Handles keyboard input
        public virtual bool KeyboardHandler(List<Keys> pressedKeys, char pressedChar, int pressedKey)
        {
            //return false if there is no user input
            if (!OnKeyDown(pressedKeys, pressedChar, pressedKey))
                return false;

            //Call it back if needed
            if (OnControl != null)
                OnControl(Data, Tag);

            //All passed then return user in true
            return true;
        }

        /// <summary>
        /// Lets derived controls raise OnControl with the same Data and Tag arguments the base
        /// class uses.
        /// </summary>
        protected void DoControl()
        {
            if (OnControl != null)
                OnControl(Data, Tag);
        }

        /// <summary>
        /// Polled with the current cursor and buttons, where buttons[0] is the left button. It
        /// returns true when this control consumed the event, and sets State to Normal, Over or
        /// Down as a side effect.
        /// </summary>
        public virtual bool MouseHandler(System.Drawing.Point cursor, bool[] buttons, float zDelta)
        {
            //Don't check if this is a disabled control
            if (_controlState == ControlState.Disabled)
                return false;

            //Check the touch point and mouse is down
            if (!_hasTouchDownPoint && buttons[0])
            {
                // Records where the left press began. It clears only after the button is released,
                // so a press that started elsewhere still counts as one continuous press.
                _touchDownPoint = cursor;
                _hasTouchDownPoint = true;
            }
            else if (_hasTouchDownPoint && !buttons[0])
                _hasTouchDownPoint = false;

            //Check the mouse hotspot
            if (Contains(cursor))
            {
                //Check the zdelta
                if (zDelta != 0.0f)
                    OnZDelta(zDelta);

                //Check if mouse is currently down
                if (!buttons[0])
                {
                    //Flag mouse up and clicked
                    _enteredUp = true;

                    //Check for focusing
                    if (_mouseDown && _hasFocus)
                    {
                        //Flag mouse down
                        _mouseDown = false;

                        //Flag as in focus
                        _hasFocus = true;

                        //Call it back if needed
                        OnMouseRelease(cursor);

                        //Call it back if needed
                        if (OnControl != null)
                            OnControl(Data, Tag);
                    }

                    //Set state to active if this is not the current one
                    bool handle = false;
                    // handle stays false on both branches, so hovering never reports the event as
                    // consumed.
                    if (State != ControlState.Over)
                        handle = false;

                    //Set control state.
                    State = ControlState.Over;

                    //Call mouse over back if needed
                    OnMouseOver(cursor, buttons);

                    // Release inside the hotspot after a focused press runs OnMouseRelease and
                    // OnControl first, which gives click semantics.
                    return handle;
                }
                else //Button is down
                {
                    //Check for mouse down and touch point
                    if (buttons[0] && _hasTouchDownPoint)
                    {
                        //Was the press started outside the control?
                        if (!(_mouseDown && !_hasFocus))
                        {
                            //Set control state.
                            State = ControlState.Down;

                            //Flag mouse up
                            _mouseDown = true;

                            //Flag as in focus
                            _hasFocus = true;

                            //Call mouse down function if needed
                            OnMouseDown(cursor, buttons);

                            //Want to return true
                            return true;
                        }
                        else
                        {
                            //Flag Mouse state
                            _mouseDown = true;

                            //All done
                            return false;
                        }
                    }
                }
            }
            else //Not in hot spot
            {
                //Check if the mouse is outside and down
                if (!Contains(cursor) && (buttons[0]))
                {
                    //Mouse is clicked
                    _mouseDown = true;

                    //Only notify if focused
                    if (_hasFocus)
                        OnMouseDown(cursor, buttons);
                }

                //Not in hotspot so lose focus if the mouse is released
                if (!buttons[0] && !(this is EditBox))
                {
                    //Flag mouse up and not clicked
                    _enteredUp = true;
                    // An EditBox keeps focus when released outside, so typing can continue after
                    // the cursor leaves it.
                    _hasFocus = false;

                    //Call back if needed: once, when a press ends out here
                    if (_mouseDown)
                        OnMouseRelease(cursor);
                    _mouseDown = false;

                }

                //Set back to normal if we don't have focus
                if (!_hasFocus)
                {
                    //Normal state
                    State = ControlState.Normal;
                    // Outside and unfocused, this reports true even though nothing was triggered.
                    return true;
                }
            }

            //All done
            return false;
        }

        /// <summary>
        /// Hit testing uses _size, which is the area kept in step with Position by SetSize.
        /// </summary>
        public virtual bool Contains(Point cursor)
        {
            return _size.Contains(cursor);
        }

        /// <summary>
        /// Returning false makes KeyboardHandler report the input as unhandled. Overrides return
        /// true to claim the key.
        /// </summary>
        public virtual bool OnKeyDown(List<Keys> pressedKeys, char pressedChar, int pressedKey)
        {
            //Don't use it
            return false;
        }

        protected virtual void OnZDelta(float zDelta)
        {
            //Don't use it
        }

        protected virtual void OnMouseRelease(System.Drawing.Point cursor)
        {
            //Don't use it
        }

        protected virtual void OnMouseDown(System.Drawing.Point cursor, bool[] buttons)
        {
            //Don't use it
        }

        protected virtual void OnMouseOver(System.Drawing.Point cursor, bool[] buttons)
        {
            //Don't use it
        }

        public virtual void Dispose()
        {
            //Don't use it
        }

        /// <summary>
        /// OnSelected and OnDeselected both raise the same OnControl event, so listeners cannot
        /// tell them apart from the arguments alone.
        /// </summary>
        public virtual void OnSelected()
        {
            //Call it back if needed
            if (OnControl != null)
            {
                OnControl(Data, Tag);
            }
        }

        public virtual void OnDeselected()
        {
            //Call it back if needed
            if (OnControl != null)
            {
                OnControl(Data, Tag);
            }
        }
        #endregion

        /// <summary>
        /// location is an offset, such as a parent window's origin, that is added to this control's
        /// own position.
        /// </summary>
        public virtual void Render(System.Drawing.PointF location)
        {
            //Don't use it
        }

        protected float WidthScale
        {
            get
            {
                return this.widthScale;
            }
        }

        protected float HeightScale
        {
            get
            {
                return this.heightScale;
            }
        }

        /// <summary>
        /// Sets the size and moves the hit area to the current position. The scales, render
        /// position, text rectangle, font and sprite transform are recomputed only once a texture
        /// exists. Without one, widthScale and heightScale remain 0.
        /// </summary>
        public virtual void SetSize(float newWidth, float newHeight)
        {
            this._size.Width = newWidth;
            this._size.Height = newHeight;

            this._size.X = this._position.X;
            this._size.Y = this._position.Y;

            if (this.textureUp != null)
            {
                // The scale stretches the texture to the requested size. A 32-pixel texture with
                // newWidth 64 gives a scale of 2.
                this.widthScale = newWidth / this.textureUp.Width;
                this.heightScale = newHeight / this.textureUp.Height;
                this._renderPosition.X = this._position.X;
                this._renderPosition.Y = this._position.Y;
                this._renderPosition.X = this._renderPosition.X * (1.0f / this.widthScale);
                this._renderPosition.Y = this._renderPosition.Y * (1.0f / this.heightScale);

                this._textRect.X = this._position.X;
                this._textRect.Y = this._position.Y;
                this._textRect.Width = newWidth;
                this._textRect.Height = newHeight;
                
                // Disposes the previous Direct3D font before replacing it, so repeated resizes do
                // not keep the old font alive.
                if(this._font != null) this._font.Dispose();
                System.Drawing.Font newFont = new System.Drawing.Font(this._fontName, this._fontSize);
                this._font = new Microsoft.DirectX.Direct3D.Font(Game.device, newFont);
                newFont.Dispose();

                this.spriteTransform = Microsoft.DirectX.Matrix.Scaling(this.widthScale, this.heightScale, 1.0f);
            }
        }

        public void SetSelectedFontColour(System.Drawing.Color color)
        {
            this._fontColorSelected = color;
        }

        public void SetDrawTextFormats(Microsoft.DirectX.Direct3D.DrawTextFormat format)
        {
            this.textFormat = format;
        }
        //Resizes the Button
        public virtual void ResizeBy(float widthFactor, float heightFactor)
        {
            // Both size and position are multiplied by the factors, and font size uses only the
            // height factor. With factor 2, a 50x20 control at (10,10) becomes 100x40 at (20,20).
            float width = this._size.Width * widthFactor;
            float height = this._size.Height * heightFactor;

            this._fontSize *= heightFactor;
            this.SetSize(width, height);

            // _size.Left still holds the old position here, because SetSize just copied the
            // unchanged _position.
            float new2DXPos = this._size.Left * widthFactor;
            float new2DYPos = this._size.Top * heightFactor;

            // Going through Position calls SetSize once more, so the hit area and render position
            // move to the scaled point.
            this.Position = new PointF(new2DXPos, new2DYPos);
        }

        #region Accessors
        //Data
        public virtual object Data
        {
            get { return _data; }
            set { _data = value; }
        }

        //Tag
        public virtual object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        //Control Disabled
        public virtual bool Disabled
        {
            get { return _controlState == ControlState.Disabled; }
            //Change thr control state
            set
            {
                // Leaving the disabled state always returns to Normal, whatever the state was
                // before disabling.
                if (value == true)
                    _controlState = ControlState.Disabled;
                else
                    _controlState = ControlState.Normal;
            }
        }

        //Font color
        public virtual Color FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        //Has focus
        public virtual bool HasFocus
        {
            get { return _hasFocus; }
            set { _hasFocus = value; }
        }

        //Control ID
        public virtual int ID
        {
            get { return _id; }
        }

        //Is the font multi line
        public virtual bool MultiLine
        {
            get { return isMultiLine; }
            set { isMultiLine = value; }
        }

        //Panel ID
        public virtual int PanelID
        {
            get { return _panelID; }
            set { _panelID = value; }
        }

        //Control position
        public virtual PointF Position
        {
            get { return _position; }
            // Moving a control rebuilds its scales and font, because the setter calls SetSize.
            set
            {
                _position = value;
                SetSize(_size.Width, _size.Height);
            }
        }

        //Control Area
        public virtual RectangleF Area
        {
            get { return _size; }
        }

        //Control size
        public virtual SizeF Size
        {
            get { return _size.Size; }
        }

        //Get the controlState
        public virtual ControlState State
        {
            get { return _controlState; }
            set { _controlState = value; }
        }

        //Returns the text string
        public virtual string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        //Control depth
        public virtual int ZDepth
        {
            get { return _zDepth; }
            set { _zDepth = value; }
        }
        #endregion

        #region MemberVariables
        //Button state
        public enum ControlState
        {
            Normal,
            Over,
            Down,
            Disabled
        }

        //For the text
        public enum TextAlign
        {
            Left,
            Right,
            Top,
            Bottom,
            Center
        }
        #endregion
    }
}
