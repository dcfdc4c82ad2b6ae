/*
 * Records one texture's path, land type and texture type, set only by the constructor; the path
 * and land type are then read back through getter methods.
 */
using System;
using TTDotNet.Util;

namespace TTDotNet.Engine
{
    public class TextureInfo
    {
        private String path;
        private LandType landType;
        private TextureType texType;

        public TextureInfo(String path, LandType landType, TextureType texType)
        {
            this.path = path;
            this.landType = landType;
            this.texType = texType;
        }

        public String getPath()
        {
            return path;
        }

        public LandType getLandType()
        {
            return landType;
        }
    }
}
