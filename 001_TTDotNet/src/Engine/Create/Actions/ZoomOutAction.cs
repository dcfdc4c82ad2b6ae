using System;
using TTDotNet.Engine.ThreeDEngine;
using Microsoft.DirectX;

namespace TTDotNet.Engine.Create.Actions
{
    /// <summary>
    /// Zooms out the camera
    /// </summary>
    public class ZoomOutAction : Action
    {
        /// <summary>
        /// Creates a new action
        /// </summary>
        public ZoomOutAction() { }

        /// <summary>
        /// Does the zoom out action
        /// </summary>
        public override void DoAction()
        {
            // A negative forward move takes the camera backwards by one unit.
            Game.myCamera.MoveForward(-1f);        
        }
    }
}
