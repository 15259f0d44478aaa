// Stand-in for the Unity engine (not Unity): cameras, renderers, materials, meshes, textures, physics and sound keep
// the values they are given and the plain maths that the scripts read; nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
        public bool orthographic;
        public float aspect => (float)Moteur.LargeurEcran / Moteur.HauteurEcran;

        /// <summary>
        /// Picks the first active, enabled camera found among the scene objects, with no tag check;
        /// Unity's Camera.main returns only an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Moteur.ObjetsDeScene())
                    if (go.activeInHierarchy && go.t.GetComponent<Camera>() is Camera c && c.actif) return c;
                return null;
            }
        }

        // Half the view's height at distance 1 (perspective), or at any distance (orthographic).
        float DemiHauteur(float distance) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * distance;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = DemiHauteur(local.z);
            if (Math.Abs(h) < 1e-8f) h = 1e-8f;
            return new Vector3(0.5f + local.x / (2f * h * aspect), 0.5f + local.y / (2f * h), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = DemiHauteur(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Moteur.LargeurEcran, v.y * Moteur.HauteurEcran, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var vue = new Vector3(position.x / Moteur.LargeurEcran, position.y / Moteur.HauteurEcran, nearClipPlane);
            Vector3 depart = ViewportToWorldPoint(vue);
            return new Ray(depart, orthographic ? transform.rotation * Vector3.forward : depart - transform.position);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public enum QueryTriggerInteraction { Collide = 2 }

    public struct RaycastHit
    {
        internal Collider touche;
        public Collider collider => touche;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        // The host puts a collider under the pointer; a ray hits it when it is enabled and active.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // The ray, distance, layer mask and trigger setting are all ignored: Unity tests the
            // ray against the scene's colliders, while here the only possible hit is the collider
            // the host sets, and hitInfo carries nothing but that collider.
            Collider c = Moteur.ColliderSousPointeur;
            hitInfo = default;
            if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) return false;
            hitInfo.touche = c;
            return true;
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal readonly Dictionary<string, Vector2> decalages = new Dictionary<string, Vector2>();
        public Color color = Color.white;

        internal Material(string name) { nom = name; }
        public Material(Material source)
        {
            nom = source.nom; color = source.color;
            textures = new Dictionary<string, Texture>(source.textures);
            decalages = new Dictionary<string, Vector2>(source.decalages);
        }

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => decalages[name] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> valeurs = new Dictionary<string, object>();
        public void SetColor(int name, Color value) => valeurs["#" + name] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetFloat(int name, float value) => valeurs["#" + name] = value;
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true, receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode;
        public Rendering.LightProbeUsage lightProbeUsage;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage;
        Material[] materiaux = new Material[0];
        readonly Dictionary<int, MaterialPropertyBlock> blocs = new Dictionary<int, MaterialPropertyBlock>();

        public Material sharedMaterial
        {
            get => materiaux.Length > 0 ? materiaux[0] : null;
            set { if (materiaux.Length == 0) materiaux = new Material[1]; materiaux[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])materiaux.Clone(); set => materiaux = (Material[])value.Clone(); }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (sharedMaterial == null) return null;
                // Whether to copy is judged by the name alone, so a shared material whose name
                // already ends in " (Instance)" is returned as it is even when other renderers
                // still use it, whereas Unity gives this renderer its own copy of a material that
                // other renderers share.
                if (!sharedMaterial.nom.EndsWith(" (Instance)"))
                    sharedMaterial = new Material(sharedMaterial) { nom = sharedMaterial.nom + " (Instance)" };
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        public Bounds localBounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh == null ? new Bounds(Vector3.zero, Vector3.zero) : mesh.bounds;
            }
        }

        // The world box around the eight corners of the local box.
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 coin = transform.TransformPoint(new Vector3(
                        (i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z));
                    min = new Vector3(Math.Min(min.x, coin.x), Math.Min(min.y, coin.y), Math.Min(min.z, coin.z));
                    max = new Vector3(Math.Max(max.x, coin.x), Math.Max(max.y, coin.y), Math.Max(max.z, coin.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            properties.valeurs.Clear();
            if (blocs.TryGetValue(materialIndex, out MaterialPropertyBlock b))
                foreach (var v in b.valeurs) properties.valeurs[v.Key] = v.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => SetPropertyBlock(properties, -1);
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            var copie = new MaterialPropertyBlock();
            if (properties != null) foreach (var v in properties.valeurs) copie.valeurs[v.Key] = v.Value;
            blocs[materialIndex] = copie;
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        Vector3[] sommets = new Vector3[0];
        Bounds boite;
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public Vector3[] vertices { get => (Vector3[])sommets.Clone(); set { sommets = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Bounds bounds => boite;

        public void RecalculateBounds()
        {
            if (sommets.Length == 0) { boite = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = sommets[0], max = sommets[0];
            foreach (Vector3 v in sommets)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            boite = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        internal int largeur, hauteur;
        public int width => largeur;
        public int height => hauteur;
        public TextureWrapMode wrapModeU, wrapModeV;
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The format and mip chain are ignored and no pixels are stored, only the size, whereas
        /// Unity allocates the texture's pixel data.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { largeur = width; hauteur = height; }
    }

    public static class ImageConversion
    {
        // Reads the size from a PNG or JPEG header; other data leaves the texture as it is and answers false.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.largeur = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                tex.hauteur = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return tex.largeur > 0 && tex.hauteur > 0;
            }
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            for (int i = 2; i + 8 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                int marque = data[i + 1], longueur = (data[i + 2] << 8) | data[i + 3];
                if (marque >= 0xC0 && marque <= 0xC3)
                {
                    tex.hauteur = (data[i + 5] << 8) | data[i + 6];
                    tex.largeur = (data[i + 7] << 8) | data[i + 8];
                    return tex.largeur > 0 && tex.hauteur > 0;
                }
                i += 2 + longueur;
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        internal Texture2D tex;
        internal Rect zone;
        public Texture2D texture => tex;
        public Rect rect => zone;
        public Rect textureRect => zone;
    }

    public class Font : Object { }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Empty body: nothing is heard, unlike Unity, which plays the clip at the given volume
        /// scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class Animator : Behaviour { }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        /// <summary>
        /// Empty body: the cursor stays as it is, unlike Unity, which swaps in the given texture.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public class AsyncOperation
    {
        internal Func<bool> fini = () => true;
        public bool isDone => fini();
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off }
    public enum LightProbeUsage { Off }
    public enum ReflectionProbeUsage { Off }
}

namespace UnityEngine.SceneManagement
{
    // The scripts name this namespace; the host builds the only scene.
    static class Scenes { }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute { }
}
