// Stand-in for Unity's UnityEngine.Resources: Load reads under RootPath (the project's Resources folder, set by the
// host). A TextAsset is a text file's contents; a Texture2D is a blank placeholder named after its path (images are
// not shipped); other assets (prefabs) are the ones the host adds with Add.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] sTextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Texture2D> sTextures = new Dictionary<string, Texture2D>();

        public static string RootPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");

        public static void Add(string path, Object asset)
        {
            sAssets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (sAssets.TryGetValue(path, out Object asset))
            {
                return asset as T;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (string extension in sTextExtensions)
                {
                    string file = Path.Combine(RootPath, path + extension);
                    if (File.Exists(file))
                    {
                        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
                    }
                }
                return null;
            }
            if (typeof(T) == typeof(Texture2D))
            {
                // Any path yields a texture here, unlike Unity, which returns null when no asset
                // exists.
                if (!sTextures.TryGetValue(path, out Texture2D texture))
                {
                    texture = new Texture2D { name = path };
                    sTextures[path] = texture;
                }
                return texture as T;
            }
            return null;
        }
    }
}
