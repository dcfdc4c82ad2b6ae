/*
 * Serializes a TextureAtlasContent and names TextureAtlas and TextureAtlasReader as the runtime
 * type and reader that load it.
 */
using System;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;


namespace Processors
{
    [ContentTypeWriter]
    class TextureAtlasWriter : ContentTypeWriter<TextureAtlasContent>
    {
        protected override void Write(ContentWriter output, TextureAtlasContent value) {
            // Containers is written first and coordinates second, which is the order
            // TextureAtlasReader reads them back in; the textures list is not written.
            output.WriteObject(value.containers);
            output.WriteObject(value.coordinates);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform) {
            return typeof(TextureAtlas).AssemblyQualifiedName;
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) {
            return "Processors.TextureAtlasReader, TTProcessors, Version=1.0.0.0, Culture=neutral";
        }
    }
}
