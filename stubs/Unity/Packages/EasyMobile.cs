// Stand-in for the Easy Mobile package: the phone gallery is the folder named by the setting
// EASYMOBILE_GALLERY, and a native alert is a log line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace EasyMobile
{
    public static class Media
    {
        public static class Gallery
        {
            /// <summary>
            /// Answers on the frame loop with the pictures (png, jpg, jpeg) of the gallery folder,
            /// or with an error when there are none.
            /// </summary>
            public static void Pick(Action<string, MediaResult[]> callback)
            {
                string folder = Environment.GetEnvironmentVariable("EASYMOBILE_GALLERY");
                MediaResult[] pictures = new MediaResult[0];
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    pictures = Directory.GetFiles(folder)
                        .Where(path => ContentType(path) != null)
                        .OrderBy(path => path, StringComparer.Ordinal)
                        .Select(path => new MediaResult(path, ContentType(path)))
                        .ToArray();
                }
                if (pictures.Length == 0)
                    Host.Post(() => callback("No picture in the gallery.", null));
                else
                    Host.Post(() => callback(null, pictures));
            }

            static string ContentType(string path)
            {
                switch (Path.GetExtension(path).ToLowerInvariant())
                {
                    case ".png":
                        return "image/png";
                    case ".jpg":
                    case ".jpeg":
                        return "image/jpeg";
                    default:
                        return null;
                }
            }
        }
    }

    public class MediaResult
    {
        public MediaResult(string uri, string contentType)
        {
            this.uri = uri;
            this.contentType = contentType;
        }

        /// <summary>
        /// The picture's file path.
        /// </summary>
        public readonly string uri;
        public readonly string contentType;

        /// <summary>
        /// Answers on the frame loop with the picture as a texture, or an error. maxSize is not
        /// applied: the picture keeps its size.
        /// </summary>
        public void LoadImage(Action<string, Texture2D> callback, int maxSize)
        {
            var texture = new Texture2D(2, 2);
            if (texture.LoadImage(File.ReadAllBytes(uri)))
                Host.Post(() => callback(null, texture));
            else
                Host.Post(() => callback("Cannot read the picture " + uri, null));
        }
    }

    public static class NativeUI
    {
        public static void Alert(string title, string message)
        {
            Debug.Log(title + ": " + message);
        }
    }
}
