/*
 * Lists the highlight levels none, half and full; NoHighlight is the default.
 */
using System;

namespace TTDotNet.Engine.ThreeDEngine
{
    public enum HighlightType
    {
        NoHighlight,
        Half,
        Full
    }
}
