// Stand-in for the Unity engine's rendering surface (renderers, camera, materials, screen, quality): each holds its values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }
        Material() { }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        TextAsset() : this("") { }
        public string text { get; private set; }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool loop { get; set; } = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public struct AnimatorStateInfo
    {
        public float length { get; set; }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public AnimatorStateInfo stateInfo = new AnimatorStateInfo { length = 1f };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return stateInfo; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 16f / 9f;
        public float farClipPlane { get; set; } = 1000f;
        public DepthTextureMode depthTextureMode { get; set; }

        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(p.x / (2f * orthographicSize * aspect) + 0.5f, p.y / (2f * orthographicSize) + 0.5f, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var p = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * p;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions { get { return new[] { R(1280, 720), R(1600, 900), R(1920, 1080), R(2560, 1440) }; } }

        static Resolution R(int w, int h) { return new Resolution { width = w, height = h }; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        static Screen() { UnityStandIn.Host.Resetting += () => SetResolution(1920, 1080, true); }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        static QualitySettings() { UnityStandIn.Host.Resetting += () => { s_Level = 2; vSyncCount = 1; }; }
        public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { s_Level = Math.Clamp(index, 0, names.Length - 1); }
    }

    public static class RenderSettings
    {
        static readonly Color s_Default = new Color(0.212f, 0.227f, 0.259f);
        public static Color ambientLight { get; set; } = s_Default;
        static RenderSettings() { UnityStandIn.Host.Resetting += () => ambientLight = s_Default; }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return true; } }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
