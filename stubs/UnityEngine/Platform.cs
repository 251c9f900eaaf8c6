// Stand-in for the engine's platform services (UnityEngine): screen, cursor, application, debug, input.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; } = true;

        /// <summary>
        /// Four fixed 60 Hz modes here; Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 },
                    new Resolution { width = 2560, height = 1440, refreshRate = 60 },
                };
            }
        }

        /// <summary>
        /// Applies at once here; Unity switches when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void HostReset()
        {
            SetResolution(1920, 1080, true);
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;

        internal static void HostReset()
        {
            lockState = CursorLockMode.None;
            visible = true;
        }
    }

    public static class Application
    {
        public static string dataPath { get; internal set; }
        public static string persistentDataPath { get; internal set; }
        /// <summary>
        /// Always false here, unlike Unity on mobile players.
        /// </summary>
        public static bool isMobilePlatform
        {
            get { return false; }
        }
        public static event Action quitting;

        static Application()
        {
            HostReset();
        }

        internal static void HostReset()
        {
            dataPath = Path.Combine(Environment.CurrentDirectory, "Assets");
            persistentDataPath = Path.Combine(Environment.CurrentDirectory, "save");
            quitting = null;
        }

        /// <summary>
        /// Only raises quitting here, and the program runs on; Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }

        /// <summary>
        /// Writes the file at once, sized as Screen times superSize, with all image rows zero
        /// bytes; Unity saves the rendered frame at the end of the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int w = Screen.width * superSize, h = Screen.height * superSize;
            MemoryStream image = new MemoryStream();
            using (ZLibStream z = new ZLibStream(image, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + w * 3];
                for (int y = 0; y < h; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream header = new MemoryStream();
            header.Write(BigEndian(w));
            header.Write(BigEndian(h));
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            // A relative name is taken from the project folder (the one holding dataPath), as the engine does.
            string path = Path.Combine(Path.GetDirectoryName(dataPath), filename);
            using (FileStream f = File.Create(path))
            {
                f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
                Chunk(f, "IHDR", header.ToArray());
                Chunk(f, "IDAT", image.ToArray());
                Chunk(f, "IEND", new byte[0]);
            }
        }

        static byte[] BigEndian(int v)
        {
            return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] t = Encoding.ASCII.GetBytes(type);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { t, data })
            {
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++)
                    {
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                    }
                }
            }
            s.Write(BigEndian(data.Length));
            s.Write(t);
            s.Write(data);
            s.Write(BigEndian((int)~crc));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// Draws nothing here; Unity draws the sphere in the editor's Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    public enum KeyCode
    {
        None,
        Return,
        Escape,
        Space,
        E,
        Q,
        S,
        LeftShift,
        F8
    }

    public static class Input
    {
        static HashSet<KeyCode> queued = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key) && !previous.Contains(key);
        }

        internal static void HostPress(KeyCode key)
        {
            queued.Add(key);
        }

        internal static void HostBeginFrame()
        {
            previous = down;
            down = queued;
            queued = new HashSet<KeyCode>();
        }

        internal static void HostReset()
        {
            queued.Clear();
            down.Clear();
            previous.Clear();
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }
}
