/*
 * Writes a TextureCoordinate as four floats for TextureCoordinateReader to read back.
 */
using System;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace Processors
{
    [ContentTypeWriter]
    class TextureCoordinateWriter : ContentTypeWriter<TextureCoordinate>
    {
        protected override void Write(ContentWriter output, TextureCoordinate value) {
            // Each float takes four bytes, sixteen in all. This order must match the constructor
            // parameter order that TextureCoordinateReader relies on, or the fields would be
            // swapped on load.
            output.Write(value.WidthOffset);
            output.Write(value.HeightOffset);
            output.Write(value.Width);
            output.Write(value.Height);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform) {
            return typeof(TextureCoordinate).AssemblyQualifiedName;
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) {
            return "Processors.TextureCoordinateReader, TTProcessors, Version=1.0.0.0, Culture=neutral";
        }
    }
}
