/*
 * An Action that flips the global Game.paused flag each time it runs.
 */
using System;

namespace TTDotNet.Engine.Create.Actions
{
    public class PauseAction : Action
    {
        public PauseAction() 
        {
            
        }

        public override void DoAction()
        {
            Game.paused = !Game.paused;
        }
    }
}
