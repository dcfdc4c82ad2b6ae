/*
 * Holds no state or behaviour; its only member is an empty parameterless constructor.
 */
using Microsoft.DirectX;
using TTDotNet.Engine.GUI;
using TTDotNet.Util;
using TTDotNet.Engine.GUI.Windows;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine.Create.Tools
{
    class IndustrySelectTool
    {
        public IndustrySelectTool()
        {
        }
    }
}
