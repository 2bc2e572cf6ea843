// Stand-in for the Unity engine, not Unity's code: no renderer, only the lights, textures, shader globals and settings that the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public LightType type;
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Renderer : Component
    {
        public int lightmapIndex = -1;
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>
        /// Copies only textures, the one kind of value this stub's block holds; Unity's blocks also
        /// carry floats, colours, vectors and matrices.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => textures = new Dictionary<string, Texture>(properties.textures);

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.textures = new Dictionary<string, Texture>(textures);
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void Clear() => textures.Clear();

        public void SetTexture(string name, Texture value) => textures[name] = value;

        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped; Unity's Texture2D keeps them as its width and height.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Material : Object
    {
        public Material(Shader shader) => this.shader = shader;

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        static readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        static readonly HashSet<string> keywords = new HashSet<string>();

        // Every shader counts as included in the build.
        public static Shader Find(string name) => new Shader { name = name };

        public static void SetGlobalFloat(string name, float value) => floats[name] = value;

        public static float GetGlobalFloat(string name) => floats.GetValueOrDefault(name);

        public static void SetGlobalColor(string name, Color value) => colors[name] = value;

        public static Color GetGlobalColor(string name) => colors.GetValueOrDefault(name);

        public static void EnableKeyword(string keyword) => keywords.Add(keyword);

        public static void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public static bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static FogMode fogMode { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }

    public class LightProbes : Object
    {
        public Vector3[] positions;
        public Rendering.SphericalHarmonicsL2[] bakedProbes;
    }
}

namespace UnityEngine.Rendering
{
    public struct SphericalHarmonicsL2
    {
        Coefficients coefficients;

        // [rgb, coefficient]: 3 colour channels of 9 coefficients.
        public float this[int rgb, int coefficient]
        {
            get => coefficients[rgb * 9 + coefficient];
            set => coefficients[rgb * 9 + coefficient] = value;
        }

        [System.Runtime.CompilerServices.InlineArray(27)]
        struct Coefficients
        {
            float first;
        }
    }
}
