// Stand-in for the Android native plugin's camera and gallery (AndroidCamera): images the game
// saves to the gallery are kept in a list with their names and sizes.
using System.Collections.Generic;
using UnityEngine;

public class AndroidCamera : SA_Singleton<AndroidCamera>
{
    /// <summary>One image saved to the gallery.</summary>
    public class SavedImage
    {
        public string name;
        public int width;
        public int height;
        public byte[] png;
    }

    readonly List<SavedImage> m_Gallery = new List<SavedImage>();

    /// <summary>For the host/tests: the images saved to the gallery.</summary>
    public IReadOnlyList<SavedImage> savedImages
    {
        get { return m_Gallery; }
    }

    public void SaveImageToGalalry(Texture2D image, string name)
    {
        if (image == null)
        {
            Debug.LogError("[AndroidCamera] No image to save");
            return;
        }
        var saved = new SavedImage();
        saved.name = name;
        saved.width = image.width;
        saved.height = image.height;
        saved.png = image.EncodeToPNG();
        m_Gallery.Add(saved);
    }
}
