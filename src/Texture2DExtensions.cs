using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
    /// Texture2d Extensions
    /// </summary>
    public static class Texture2DExtensions
    {
        public enum Rotation { Left, Right, HalfCircle }

        /// <summary>
        /// Rotate a texture left/right or a half circle
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="rotation"></param>
        public static void Rotate(this Texture2D texture, Rotation rotation)
        {
            // Works in place, so the texture must be readable. Apply uploads the reordered pixels.
            var originalPixels = texture.GetPixels32();

            IEnumerable<Color32> rotatedPixels;
            if (rotation == Rotation.HalfCircle)
            {
                // Reversing the flat pixel array is a half turn.
                rotatedPixels = originalPixels.Reverse();
            }
            else
            {
                // Each output group reads one source column with rows taken bottom to top. For a
                // 2x2 texture the row starts are {2, 0}, giving indices 2, 0, 3, 1.
                rotatedPixels = Enumerable.Repeat(
                    Enumerable.Range(0, texture.height)
                    .Select(i => i * texture.width).Reverse().ToArray(), // Rows from bottom to top
                    texture.width)
                .SelectMany(
                    (frpi, rowIndex) => frpi.Select(
                        i => originalPixels[i + rowIndex]));
                // Right is the Left ordering reversed.
                if (rotation == Rotation.Right)
                    rotatedPixels = rotatedPixels.Reverse();
                // A quarter turn swaps width and height, once the pixels are read in the old size.
                rotatedPixels = rotatedPixels.ToArray();
                texture.Reinitialize(texture.height, texture.width);
            }

            texture.SetPixels32(rotatedPixels.ToArray());
            texture.Apply();
        }
    }
