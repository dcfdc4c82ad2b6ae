#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using TTXNA.src.Engine.Input;
using TTXNA.src.Util;
using TTXNA.src.Util.GameActions;
#endregion

namespace TTXNA.src.Engine.Controls
{
    /// <summary>
    /// Base for clickable elements. State comes only from calls to MouseHandler and
    /// KeyboardHandler, so a control that is never fed input stays Normal.
    /// </summary>
    public abstract class Control
    {
        /// <summary>
        /// Used by controls to alert the parent control if a action
        /// has happened
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tag"></param>
        public delegate void ControlDelegate(object data, object tag);
        public event ControlDelegate OnControl;
        
        /// <summary>
        /// Possible states a control can be in
        /// </summary>
        public enum ControlState
        {
            /// <summary>
            /// Disabled is the value MouseHandler checks before doing anything, and the Disabled
            /// property reads and writes it.
            /// </summary>
            Normal, Over, Down, Disabled
        }

        /// <summary>
        /// Possible text alignments on the control
        /// </summary>
        public enum TextAlign
        {
            Left, Right, Top, Bottom, Center
        }

      

        protected int _id;
        protected string _text = string.Empty;

        protected Rectangle _hotspot;

        /// <summary>
        /// What state is this control in
        /// </summary>
        protected ControlState _controlState;
        protected TTXNA.src.Util.RectangleF _size;
        protected TextAlign _textAlign;
        protected RectangleF _textRect;

        protected Texture2D textureUp;


        /// <summary>
        /// Is this control disabled (non interactive)?
        /// </summary>
        protected bool _disabled;

        /// <summary>
        /// Does the control have focus (has it been most recently
        /// left clicked)?
        /// </summary>
        protected bool _hasFocus;

        /// <summary>
        /// Is the left mouse button currently down on the control?
        /// </summary>
        protected bool _mouseDown;

        private int _panelID;

        /// <summary>
        /// Can the cursor enter the control (only left clicks count --
        /// there are control listboxes and textboxes that do not entertain a relase
        /// for a move.)
        /// </summary>
        protected bool _enteredUp;

        /// <summary>
        /// How should this control be drawn in the scene?
        /// </summary>
        protected int _zDepth;

        protected object _data;
        protected object _tag;

        protected bool _hasTouchDownPoint;
        protected Point _touchDownPoint;

        protected Matrix spriteTransform;
       
        /// <summary>
        /// Virtual world position vector
        /// </summary>
        protected Vector2 _position;
        protected Vector3 _renderPosition;
        protected Vector3 _center;
        

        /// <summary>
        /// Multiple line text enabled
        /// </summary>
        protected bool isMultiLine;

        private float widthScale;
        private float heightScale;

        protected float _fontSize;
        protected string _fontName;
       
        protected Color _fontColorDeselected;
        protected Color _fontColor;
        protected Color _fontColorSelected;

        
        public Control()
        {
            _panelID = 0;
            _controlState = ControlState.Normal;
            _textRect = new RectangleF();
            _disabled = false;
            _hasFocus = false;
            _hasTouchDownPoint = false;
            _mouseDown = false;
            _enteredUp = false;
        }

        /// <summary>
        /// Handles any required keyboard input for the control (used only by TextBox controls)
        /// </summary>
        /// <param name="pressedKeys"></param>
        /// <param name="pressedChar"></param>
        /// <param name="pressedKey"></param>
        /// <returns></returns>
        public virtual bool KeyboardHandler(List<Keys> pressedKeys, char pressedChar, int pressedKey)
        {
            // The result is OnKeyDown's result, and no listener is notified from here.
            if (this.OnKeyDown(pressedKeys, pressedChar, pressedKey)) 
                if(OnControl != null)
                    return true;
                else
                    return true;
            else
                return false;
        }

        /// <summary>
        /// Control code determines from level to application that something of interest
        /// has occured within the control
        /// </summary>
        protected void DoControl()
        {
            // Listeners get Data and Tag, not the control, so a shared handler must tell senders
            // apart by those values.
            if (OnControl != null) OnControl(Data, Tag);
        }

        /// <summary>
        /// Handles any required input from the cursor for a control
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public virtual bool MouseHandler(MouseData data)
        {
            // While disabled, no input is processed and the handler always returns false.
            if(_controlState != ControlState.Disabled)
            {
                //touchDownPoint logic for touch devices
                if (!_hasTouchDownPoint && data.LeftMouseButtonDown)
                {
                    _touchDownPoint = data.CursorLocation;
                    _hasTouchDownPoint = true;
                }
                else if (_hasTouchDownPoint && !data.LeftMouseButtonDown)
                {
                    _hasTouchDownPoint = false;
                }


                if (this.Contains(data.CursorLocation))
                {
                    //Only do scroll events if the cursor is on the control
                    if (data.ScrollWheelDelta != 0)
                    {
                        this.OnZDelta(data);
                    }

                    //form part 2 of a left click (first press the down button, etc)
                    if (!data.LeftMouseButtonDown)
                    {
                        _enteredUp = true;
                        // A click fires only if the press also began on this control, so releasing
                        // a drag that started elsewhere does nothing.
                        if (_mouseDown && _hasFocus)
                        {
                            _mouseDown = false;
                            // Focus is kept after the click so the control stays the most recently
                            // clicked one.
                            _hasFocus = true;
                            // OnMouseRelease runs before listeners, so subclasses can update their
                            // state before OnControl observes it.
                            OnMouseRelease(data);
                            if (OnControl != null)
                            {
                                OnControl(this.Data, this.Tag);
                            }
                        }

                        bool tempOver = false;

                        if (State == ControlState.Over)
                            tempOver = false;
                        
                        State = ControlState.Over;
                        OnMouseOver(data);
                        return tempOver;
                    }
                    else if(data.LeftMouseButtonDown && _hasTouchDownPoint)
                    {
                        // Enters Down on a fresh press, or while already focused. A press that
                        // started outside and was dragged in fails both tests, so it only marks
                        // the button as down.
                        if (!_mouseDown || _hasFocus)
                        {
                            State = ControlState.Down;
                            _mouseDown = true;
                            _hasFocus = true;
                            OnMouseDown(data);
                            return true;
                        }

                        _mouseDown = true;
                        return false;
                    }
      
                }
                else // The cursor is not over the control
                {
                    //enter button events if required
                    if (data.LeftMouseButtonDown)
                    {
                        _mouseDown = true;
                        // A focused control keeps receiving OnMouseDown while the button is held
                        // off the control, e.g. during a drag.
                        if (_hasFocus) OnMouseDown(data);
                    }

                    // Releasing off the control drops focus without raising OnControl, so dragging
                    // off cancels the click.
                    if (!data.LeftMouseButtonDown)
                    {
                        _enteredUp = true;
                        _hasFocus = false;
                        _mouseDown = false;
                        OnMouseRelease(data);
                    }
                    // A control that still has focus keeps its current state while the cursor is
                    // away. Otherwise it returns to Normal.
                    if (!_hasFocus)
                    {
                        State = ControlState.Normal;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does the control contain the cursor?
        /// </summary>
        /// <param name="cursor"></param>
        /// <returns></returns>
        public virtual bool Contains(Point cursor)
        {
            // Hit testing uses _size, which SetSize keeps at _position, so the hotspot moves with
            // the control.
            return _size.Contains(cursor);
        }

        public virtual bool OnKeyDown(List<Keys> pressedKeys, char pressedChar, int pressedKey)
        {
            return false;
        }

        protected virtual void OnZDelta(MouseData data) { }
        protected virtual void OnMouseRelease(MouseData data) { }
        protected virtual void OnMouseDown(MouseData data) { }
        protected virtual void OnMouseOver(MouseData data) { }


        public virtual void Dispose()
        {

        }

        /// <summary>
        /// A control was selected
        /// </summary>
        public virtual void OnSelected()
        {
            // Selection and deselection raise the same event with the same arguments, so listeners
            // cannot tell them apart from the call alone.
            if (OnControl != null)
            {
                OnControl(this.Data, this.Tag);
            }
        }

        public virtual void OnDeselected()
        {
            if (OnControl != null)
            {
                OnControl(this.Data, this.Tag);
            }
        }

        public virtual void Render(Vector2 location)
        {


        }

        public virtual object Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public virtual object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        public virtual bool Disabled
        {
            get
            {
                return _controlState == ControlState.Disabled;
            }
            set
            {
                // Clearing the flag always sets Normal, whatever state the control had before it
                // was disabled.
                if (value)
                {
                    _controlState = ControlState.Disabled;
                }
                else
                {
                    _controlState = ControlState.Normal;
                }
            }
        }
        

        /// <summary>
        /// The color to render the font with
        /// </summary>
        public virtual Color FontColor
        {
            get { return _fontColor; }
            set { this._fontColor = value; }
        }

        /// <summary>
        /// Does the control have focus (has it been most recently
        /// left clicked)?
        /// </summary>
        public virtual bool HasFocus
        {
            get { return _hasFocus; }
            set { this._hasFocus = value; }
        }

        public virtual int ID
        {
            get { return _id; }
        }

        public virtual bool MultiLine
        {
            get { return this.isMultiLine; }
            set { isMultiLine = value; }
        }

        public virtual int PanelID
        {
            get { return this._panelID; }
            set { this._panelID = value; }

        }

        /// <summary>
        /// Screen position
        /// </summary>
        public virtual Vector2 Position
        {
            get
            {
                return this._position;
            }
            set
            {
                _position = value;
                SetSize(this._size.Width, this._size.Height);
            }
        }

        /// <summary>
        /// Size of the control screen area
        /// </summary>
        public virtual RectangleF Area
        {
            get { return this._size; }
        }

        public virtual Vector2 Size
        {
            get { return this._size.Size; }
        }

        public virtual ControlState State
        {
            get { return this._controlState; }
            set { this._controlState = value; }
        }

        public virtual string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        public virtual int ZDepth
        {
            get { return this._zDepth; }
            set { this._zDepth = value; }
        }

        protected float WidthScale
        {
            get { return widthScale; }
        }

        protected float HeightScale
        {
            get { return heightScale;}
        }

        public virtual void SetSize(float newWidth, float newHeight)
        {
            _size.Width = newWidth;
            _size.Height = newHeight;

            _size.X = _position.X;
            _size.Y = _position.Y;

            // Without textureUp, only the hit area changes. Scales, render position, text area and
            // transform keep their previous values.
            if (textureUp != null)
            {
                // Ratio of the requested size to the texture, e.g. a width of 150 on a 100-pixel
                // texture gives 1.5.
                widthScale = newWidth / textureUp.Width;
                heightScale = newHeight / textureUp.Height;
          
                _renderPosition.X = _position.X;
                _renderPosition.Y = _position.Y;


                // The sprite transform scales the position too, so it is divided here first. At x
                // 300 and scale 1.5, the render x is 200, which draws at 300.
                _renderPosition.X = _renderPosition.X*(1.0f/widthScale);
                _renderPosition.Y = _renderPosition.Y * (1.0f / heightScale);

                _textRect.X = _position.X;
                _textRect.Y = _position.Y;

                _textRect.Width = newWidth;
                _textRect.Height = newHeight;

                spriteTransform = Matrix.CreateScale(widthScale, heightScale, 1f);
            }
        }

        public void SetSelectedFontColour(Color color)
        {
            this._fontColorSelected = color;
        }

        public virtual void ResizeBy(float widthFactor, float heightFactor)
        {
            float newWidth = _size.Width * widthFactor;
            float newHeight = _size.Height * heightFactor;
            // Font size follows only the height factor, so text keeps its size when only the width
            // changes.
            _fontSize = _fontSize*heightFactor;


            SetSize(newWidth, newHeight);
            
            // _size.X and _size.Y still hold the old position here, so the new position is the old
            // one times the factors. For example, x 400 at 0.5 becomes 200.
            float newX = _size.X * widthFactor;
            float newY = _size.Y * heightFactor;

            Position = new Vector2(newX, (newY));

        }


    }
}
