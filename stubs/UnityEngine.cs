// Stand-in for UnityEngine, the game's engine: the few classes the plugin and the other stand-ins use,
// with no engine behind them.
using System;
using System.Buffers.Binary;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public class ScriptableObject
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return Activator.CreateInstance<T>();
        }
    }

    public class Texture2D
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }

        // Takes the image's size from a PNG's header; false where the bytes are not a PNG
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24 || !data.Take(8).SequenceEqual(PngSignature))
                return false;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }
    }

    public class Sprite
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture)
        {
            return new Sprite { texture = texture };
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
