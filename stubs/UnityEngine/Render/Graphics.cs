// Stand-in for UnityEngine: Graphics, Gizmos, QualitySettings, RenderSettings and CullingGroup (settings held, nothing drawn)
using System;

namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class Graphics
    {
        /// <summary>
        /// The body is empty, so dest is left unchanged; in Unity, Blit copies source into dest,
        /// through the material when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class QualitySettings
    {
        static readonly string[] levels = { "Default" };
        public static string[] names { get { return (string[])levels.Clone(); } }
        public static int antiAliasing = 0;
        public static int vSyncCount = 1;
        public static int pixelLightCount = 4;
        public static int GetQualityLevel() { return 0; }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity = 0.01f;
        public static Color fogColor = Color.grey;
    }

    public struct CullingGroupEvent
    {
        public int index { get; }
        public bool isVisible { get; }
        public bool wasVisible { get; }
        public bool hasBecomeVisible { get { return isVisible && !wasVisible; } }
        public bool hasBecomeInvisible { get { return !isVisible && wasVisible; } }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        BoundingSphere[] spheres;
        float[] distances;
        public bool enabled = true;
        /// <summary>
        /// This stub never invokes the callback; Unity calls it when a bounding sphere's visibility
        /// or distance band changes.
        /// </summary>
        public StateChanged onStateChanged;
        public Camera targetCamera;
        Transform distanceReference;
        int count;

        public void SetBoundingSpheres(BoundingSphere[] array) { spheres = array; }
        public void SetBoundingSphereCount(int count) { this.count = count; }
        public void SetBoundingDistances(float[] distances) { this.distances = distances; }
        public void SetDistanceReferencePoint(Transform point) { distanceReference = point; }
        public void Dispose() { spheres = null; onStateChanged = null; }
    }
}
