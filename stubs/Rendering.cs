// Plain stand-in for the Unity engine's rendering. The renderer itself is not rebuilt: a camera
// renders an empty world, clearing its target to its background colour. Textures hold pixels that
// the copy and read calls move, and the host can set what the "GPU" supports.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1 }
    public enum ColorSpace { Gamma, Linear }
    public enum TextureFormat { RGBA32, RGBAHalf }
    public enum RenderTextureFormat { ARGBHalf, ARGBFloat }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera"));

        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        public int cullingMask = -1;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f, fieldOfView = 60f, orthographicSize = 5f;
        public bool orthographic;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;

        public void Render()
        {
            // Fills the target with backgroundColor whatever clearFlags says and draws nothing;
            // with no target it does nothing, where Unity would render to the screen.
            if (targetTexture != null) Array.Fill(targetTexture.pixels, backgroundColor);
        }
    }

    public class Texture : Object
    {
        public readonly int width, height;
        internal readonly Color[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        internal float[] Floats()
        {
            var f = new float[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                f[i * 4] = pixels[i].r;
                f[i * 4 + 1] = pixels[i].g;
                f[i * 4 + 2] = pixels[i].b;
                f[i * 4 + 3] = pixels[i].a;
            }
            return f;
        }

        internal ushort[] Halves() => Array.ConvertAll(Floats(), f => BitConverter.HalfToUInt16Bits((Half)f));
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height) { }
    }

    /// <summary>Holds RGBAHalf pixels, the one format the game reads raw.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    pixels[(destY + y) * width + destX + x] = src.pixels[((int)source.y + y) * src.width + (int)source.x + x];
        }

        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            // Returns a copy of the pixels as half floats, so writing into it leaves the texture
            // unchanged, unlike Unity, where the array views the texture's own memory.
            return new NativeArray<T>(MemoryMarshal.Cast<ushort, T>(Halves()).ToArray());
        }
    }

    /// <summary>Six square faces stacked one above another.</summary>
    public class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat format, bool mipChain) : base(width, width * 6) { }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            // Copies as many pixels as the smaller texture holds; Unity reports an error when the
            // sizes differ.
            Array.Copy(src.pixels, dst.pixels, Math.Min(src.pixels.Length, dst.pixels.Length));
        }
    }

    /// <summary>What the machine's graphics can do; the host may change it.</summary>
    public static class SystemInfo
    {
        public static bool supportsAsyncGPUReadback = true;
        public static CopyTextureSupport copyTextureSupport = CopyTextureSupport.RTToTexture;
        public static readonly HashSet<RenderTextureFormat> renderTextureFormats = new HashSet<RenderTextureFormat> { RenderTextureFormat.ARGBHalf, RenderTextureFormat.ARGBFloat };

        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => renderTextureFormats.Contains(format);
    }

    public static class RenderSettings
    {
        public static Texture customReflection;
    }

    public static class QualitySettings
    {
        public static int vSyncCount, antiAliasing;
        public static ColorSpace activeColorSpace = ColorSpace.Linear;
    }

    /// <summary>Its realtime texture follows its resolution, six faces of the empty world.</summary>
    public class ReflectionProbe : Behaviour
    {
        public bool hdr = true;
        public int resolution = 128;
        RenderTexture texture;

        public RenderTexture realtimeTexture
        {
            get
            {
                if (texture == null || texture.width != resolution) texture = new RenderTexture(resolution, resolution * 6, 0, RenderTextureFormat.ARGBHalf);
                return texture;
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    [Flags]
    public enum CopyTextureSupport { None = 0, RTToTexture = 16 }

    public struct AsyncGPUReadbackRequest
    {
        public bool done { get; internal set; }
        public void Update() { }
    }

    /// <summary>The read is done at once: there is no GPU to wait for.</summary>
    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest RequestIntoNativeArray<T>(ref NativeArray<T> output, Texture src) where T : struct
        {
            var data = typeof(T) == typeof(float) ? MemoryMarshal.Cast<float, T>(src.Floats()) : MemoryMarshal.Cast<ushort, T>(src.Halves());
            data.CopyTo(output.items);
            return new AsyncGPUReadbackRequest { done = true };
        }
    }

    public class Volume : MonoBehaviour
    {
        public bool isGlobal;
        public float priority;
        public VolumeProfile sharedProfile;
    }

    public class VolumeComponent : ScriptableObject { }

    public class VolumeProfile : ScriptableObject
    {
        readonly List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.Find(c => c is T) as T;
            return component != null;
        }

        public T Add<T>() where T : VolumeComponent, new()
        {
            // Adds another component even when one of the same type is there, and TryGet then
            // finds the first; Unity's Add throws in that case.
            var c = new T();
            components.Add(c);
            return c;
        }
    }

    public class ColorParameter
    {
        public Color value;
        public ColorParameter(Color value) { this.value = value; }
        /// <summary>
        /// Sets only the value; Unity's Override also sets the parameter's overrideState, which
        /// this class lacks.
        /// </summary>
        public void Override(Color x) { value = x; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public ColorParameter colorFilter = new ColorParameter(Color.white);
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled;
        public static int eyeTextureWidth, eyeTextureHeight;
    }
}

namespace Unity.Collections
{
    public enum Allocator { Persistent }

    public struct NativeArray<T> where T : struct
    {
        internal T[] items;
        public NativeArray(int length, Allocator allocator) { items = new T[length]; }
        internal NativeArray(T[] items) { this.items = items; }
        public bool IsCreated => items != null;
        public T this[int index] => items[index];
        public void Dispose() { items = null; }
    }
}
