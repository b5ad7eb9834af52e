// Stand-in for UnityEngine: Application, Screen, Resolution, Cursor, SystemInfo
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool quitSent;
        /// <summary>
        /// This stub always gives true, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        // the folder named by GAME_DATA_DIR, else userdata/ beside the program
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "userdata") : dir;
            }
        }

        public static void Quit()
        {
            if (!quitSent)
            {
                quitSent = true;
                Engine.QuitAll();
                PlayerPrefs.Save();
            }
            Engine.quitRequested = true;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() { return width + " x " + height; }
    }

    public static class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080 };
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution { get { return current; } }
        /// <summary>
        /// This stub returns three fixed 16:9 modes whatever display is present, while Unity lists
        /// the monitor's own modes.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            current = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Both are always true in this stub, while Unity asks the graphics device.
        /// </summary>
        public static bool supportsImageEffects { get { return true; } }
        public static bool supports3DTextures { get { return true; } }
    }
}
