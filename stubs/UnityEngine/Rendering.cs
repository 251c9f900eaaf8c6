// Stand-in for the engine's rendering state (UnityEngine): renderers, materials, meshes, lights, cameras.
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = new Material[0];

        /// <summary>
        /// Gets and sets the shared first material here; Unity's getter gives this renderer its own
        /// copy of the material.
        /// </summary>
        public Material material
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set
            {
                Material[] m = new Material[System.Math.Max(1, mats.Length)];
                mats.CopyTo(m, 0);
                m[0] = value;
                mats = m;
            }
        }

        public Material sharedMaterial
        {
            get { return material; }
            set { material = value; }
        }

        /// <summary>
        /// Clones only the array, so the Material objects stay shared; Unity's materials getter
        /// hands back per-renderer copies.
        /// </summary>
        public Material[] materials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = (Material[])value.Clone(); }
        }

        public Material[] sharedMaterials
        {
            get { return materials; }
            set { materials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public readonly int width;
        public readonly int height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Mesh : Object
    {
        ImmutableList<int[]> subMeshes = ImmutableList<int[]>.Empty;

        public int subMeshCount
        {
            get { return subMeshes.Count; }
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])subMeshes[submesh].Clone();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Same object as sharedMesh here; Unity's mesh getter makes a copy for this filter.
        /// </summary>
        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        float[] cullDistances = new float[32];

        public float[] layerCullDistances
        {
            get { return (float[])cullDistances.Clone(); }
            set { cullDistances = (float[])value.Clone(); }
        }

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1;
        public static Color ambientLight;

        internal static void HostReset()
        {
            ambientIntensity = 1;
            ambientLight = default(Color);
        }
    }
}
