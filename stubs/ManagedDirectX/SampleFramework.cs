// Stand-in for the two members of the DirectX SDK sample framework (DXUT) that 001_TTDotNet calls but does
// not contain. Own code written from the callers, not the original sample framework.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.DirectX.Direct3D;

namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    public static class Utility
    {
        /// <summary>Finds a relative media path (/ or \ separators) in the working folder or one of its parents,
        /// then in the program's folder or one of its parents, and returns its full path.</summary>
        public static string FindMediaFile(string filename)
        {
            if (string.IsNullOrEmpty(filename)) throw new ArgumentNullException("filename");
            string relative = filename.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            if (Path.IsPathRooted(relative) && File.Exists(relative)) return Path.GetFullPath(relative);
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, relative);
                    if (File.Exists(candidate)) return Path.GetFullPath(candidate);
                }
            throw new FileNotFoundException("Media file not found: " + filename, filename);
        }
    }

    /// <summary>Keeps one effect per file and flags, as the sample framework's cache does.</summary>
    public class ResourceCache
    {
        private static readonly ResourceCache instance = new ResourceCache();
        private readonly Dictionary<string, Effect> effects = new Dictionary<string, Effect>();

        private ResourceCache() { }

        public static ResourceCache GetGlobalInstance() { return instance; }

        /// <summary>The file must exist; the effect it gives hands out parameter handles and draws nothing.</summary>
        public Effect CreateEffectFromFile(Device device, string filename, Macro[] defines, Include includeFile,
            ShaderFlags flags, EffectPool effectPool)
        {
            if (filename == null) throw new ArgumentNullException("filename");
            if (!File.Exists(filename)) throw new FileNotFoundException("Effect file not found: " + filename, filename);
            string key = Path.GetFullPath(filename) + "|" + flags;
            Effect effect;
            if (!effects.TryGetValue(key, out effect)) effects[key] = effect = new Effect();
            return effect;
        }
    }
}
