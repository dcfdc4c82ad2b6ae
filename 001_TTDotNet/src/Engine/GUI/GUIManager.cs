/*
 * Owns the open game windows in a back-to-front list and routes mouse and keyboard input and
 * rendering through them. Requests to open or close a window are only queued. They are applied at
 * the start of Render, so a handler can ask for them while the window list is being walked.
 * MouseHandler offers the event to windows from front to back and raises a left-clicked window to
 * the front. Render draws ordinary windows first and always-on-top windows last.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TTDotNet.Engine.GUI.Windows;
using System.Collections.Generic;

namespace TTDotNet.Engine.GUI
{
    public class GUIManager
    {
        private List<Control> _controls;
        /// <summary>
        /// The order is back to front: later entries are drawn later and receive mouse events
        /// first.
        /// </summary>
        private List<Window> gameWindows; //game plan window, e.g. new road window
        private List<Window> closeSoon; //to avoid closing in mousehandler, close next frame
        /// <summary>
        /// Windows queued by OpenNewWindow, added to gameWindows at the start of the next Render.
        /// </summary>
        private List<Window> openingSoon;

        private string _searchName;
        private bool _panelDragging;
        private int _activeEditBox;
        protected bool _hasFocus;

        public delegate void ControlDelegate( int controlID, Object data );

        public GUIManager()
        {
            _controls = new List<Control>();
            gameWindows = new List<Window>();
            closeSoon = new List<Window>();
            openingSoon = new List<Window>();

            _activeEditBox = -1;
        }

        public void OpenNewWindow( Window window )
        {
            // Only queued here, so the window receives neither input nor drawing until the next
            // Render.
            openingSoon.Add( window );
        }

        public void CloseWindow( Window window )
        {
            closeSoon.Add( window );
        }

        private void OpenWaitingWindows()
        {
            foreach ( Window w in openingSoon )
                gameWindows.Add( w );

            openingSoon.Clear();
        }

        private void CloseClosingWindows()
        {
            // A full garbage collection is forced only on frames where at least one window was
            // closed.
            if( closeSoon.Count!=0 )
            {
                foreach ( Window w in closeSoon )
                    gameWindows.Remove( w );

                closeSoon.Clear();
                System.GC.Collect();
            }
        }

        public bool IsOpen( Window window )
        {
            return gameWindows.Contains( window );
        }

        public bool KeyBoardHandler( List<Keys> pressedKeys,
            char pressedChar, int pressedKey )
        {
            // The walk runs from the last control to the first; the first enabled control that
            // returns true stops the walk and the key counts as handled.
            for ( int i = _controls.Count - 1; i >= 0; i-- )
            {
                if ( _controls[i].Disabled == false )
                {
                    if ( _controls[i].KeyboardHandler( pressedKeys, pressedChar, pressedKey ) )
                        return true;
                }
            }
            return false;
        }

        public bool MouseHandler( Point cursor, Boolean[] buttons, float zDelta )
        {
            bool hit = false;
            for ( int i = gameWindows.Count - 1; i >= 0; i-- )
            {
                Window window = gameWindows[i];
                // hit accumulates, so once any window has taken the event it stays true for the
                // rest of the walk.
                hit = window.MouseHandler( cursor, buttons, zDelta ) || hit;

                // Only with the left button down does a hit stop the walk; otherwise every window
                // still gets the event. Moving the window to the end of the list puts it at the
                // front, and the break is needed because the list was just changed.
                if ( hit && buttons[0] )
                {
                    //move this window to front
                    gameWindows.Remove( window );
                    gameWindows.Add( window );
                    break;
                }
            }
            // True when any window took the event.
            return hit;
        }

        public void Render()
        {
            // Closes are applied before opens, so a window queued for both in the same frame ends
            // up open.
            CloseClosingWindows();
            OpenWaitingWindows();

            foreach ( Window w in gameWindows )
            {
                // Two passes let always-on-top windows be drawn above the rest, wherever they sit
                // in the list.
                if ( !w.AlwaysOnTop )
                {
                    w.Update();
                    w.Render();
                }

            }

            foreach ( Window w in gameWindows )
            {
                if ( w.AlwaysOnTop )
                {
                    w.Update();
                    w.Render();
                }

            }
        }
    }
}
