/*
 * An Action whose constructor and DoAction both have empty bodies, so running it changes nothing.
 */
using System;

using TTDotNet.Engine.Networks;
using TTDotNet.Util;

namespace TTDotNet.Engine.Create.Actions
{
    public class BuildRoadAction : Action
    {
        public BuildRoadAction()
        {
        }

        public override void DoAction()
        {
            
        }
    }
}
