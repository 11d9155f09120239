// Stand-in for Unity's devices and renderer, which are not rebuilt: sound, animation, materials,
// textures, compute shaders and UI text hold what is set, bound and dispatched, and sounds print
// as they play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new List<AudioClip>();

        /// <summary>
        /// volumeScale is ignored and nothing is heard; the clip is only added to played and
        /// printed.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            played.Add(clip);
            Console.WriteLine($"  sound {gameObject.name}: {clip.name}");
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        // A blank controller has no transition that would use a trigger up, so it stays set.
        public void SetTrigger(string name) => parameters[name] = true;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object value) ? (float)value : 0f;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetTexture(string name, Texture value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out object value) ? (Texture)value : null;
        public float GetFloat(string name) => properties.TryGetValue(name, out object value) ? (float)value : 0f;
    }

    public class MeshRenderer : Component
    {
        Material instance;
        /// <summary>
        /// Unity's first read copies the renderer's shared material; here it is a new empty
        /// Material, made once per renderer and kept.
        /// </summary>
        public Material material => instance ??= new Material();
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        // Uploads to the GPU in Unity; the pixels here are already what is shown.
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public bool enableRandomWrite;
        bool created;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create() => created = true;
        public bool IsCreated() => created;
        public void Release() => created = false;
    }

    public class ComputeBuffer
    {
        public ComputeBuffer(int count, int stride)
        {
        }

        /// <summary>What was last set, as the GPU would hold it.</summary>
        public Array data { get; private set; }

        public void SetData(Array data) => this.data = (Array)data.Clone();
        public void Release() => data = null;
    }

    /// <summary>A blank placeholder shader: it has the kernels it is given and runs none of them.</summary>
    public class ComputeShader : Object
    {
        public readonly List<string> kernels = new List<string>();
        public readonly Dictionary<(int kernel, string name), object> bound = new Dictionary<(int, string), object>();
        public readonly List<(int kernel, int x, int y, int z, string[] bound)> dispatches = new List<(int, int, int, int, string[])>();

        public int FindKernel(string name)
        {
            int kernel = kernels.IndexOf(name);
            if (kernel < 0) throw new ArgumentException("Kernel " + name + " not found");
            return kernel;
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) => bound[(kernelIndex, name)] = buffer;
        public void SetTexture(int kernelIndex, string name, Texture texture) => bound[(kernelIndex, name)] = texture;

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            string[] names = bound.Keys.Where(k => k.kernel == kernelIndex).Select(k => k.name).ToArray();
            dispatches.Add((kernelIndex, threadGroupsX, threadGroupsY, threadGroupsZ, names));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}
