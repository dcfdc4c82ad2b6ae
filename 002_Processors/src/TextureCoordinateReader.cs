/*
 * Reads back the four floats that TextureCoordinateWriter stores.
 */
using Microsoft.Xna.Framework.Content;


namespace Processors
{
    class TextureCoordinateReader : ContentTypeReader <TextureCoordinate>
    {
        protected override TextureCoordinate Read(ContentReader input, TextureCoordinate existingInstance) {
            
            // C# evaluates arguments left to right, so the floats arrive as WidthOffset,
            // HeightOffset, Width and Height, matching the constructor's parameter order.
            return new TextureCoordinate(input.ReadSingle(),
                                         input.ReadSingle(),
                                         input.ReadSingle(),
                                         input.ReadSingle());
        }
    }
}
