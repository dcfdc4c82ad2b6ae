using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;


namespace Processors
{
    //A pass-thrugh procesor that helps generate the atlas itself.
    //Not strictly needed, especially in simple cases.
    [ContentProcessor]
    class AtlasProcessor : PassThroughProcessor
    {
        /// <summary>
        /// Returns the imported texture unchanged; the cast throws InvalidCastException if the
        /// input is not Texture2DContent.
        /// </summary>
        public override object Process(object input, ContentProcessorContext context) {
            return (Texture2DContent)input;
        }
    }
}
