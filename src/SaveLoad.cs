using System.IO;
using UnityEngine;

public static class SaveLoad {
    /// <summary>
    /// Loads a PNG file from the persistent data folder; null when there is none.
    /// </summary>
    public static Texture2D LoadPNGAsTexture2D(string fileName, int width, int height) {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (!File.Exists(path)) {
            return null;
        }
        var texture = new Texture2D(width, height);
        return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
    }
}
