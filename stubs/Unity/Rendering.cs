// Stand-in for the Unity engine's cameras, renderers, materials and Animator: they keep their
// settings and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;
        public RenderTexture targetTexture;

        /// <summary>
        /// The first enabled camera tagged "MainCamera".
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }

        /// <summary>
        /// The property name is ignored and the single color always returned, unlike Unity, which
        /// reads the named shader property.
        /// </summary>
        public Color GetColor(string propertyName) => color;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] sharedMaterials = { new Material() };
        [NonSerialized] bool ownMaterials;

        public Material sharedMaterial { get => sharedMaterials[0]; set => sharedMaterials[0] = value; }

        /// <summary>
        /// The first read gives this renderer its own copies, as in Unity.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                {
                    sharedMaterials = sharedMaterials.Select(m => new Material(m)).ToArray();
                    ownMaterials = true;
                }
                return sharedMaterials.ToArray();
            }
            set
            {
                sharedMaterials = value.ToArray();
                ownMaterials = true;
            }
        }

        public Material material { get => materials[0]; set => materials = new[] { value }; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class Texture : Object { }

    public enum RenderTextureFormat { Default }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Width, height, depth and format are dropped in this stub, while Unity keeps them on the
        /// texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }

        public bool Create() => true;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Projector : Behaviour
    {
        public float orthographicSize = 10;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public float planeDistance = 100;
        public Camera worldCamera;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    /// <summary>
    /// Keeps its parameters; no state machine runs.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        Dictionary<string, float> parameters = new Dictionary<string, float>();

        float Get(string name) => parameters.TryGetValue(name, out float value) ? value : 0;

        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => (int)Get(name);
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public bool GetBool(string name) => Get(name) != 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => Get(name);
        /// <summary>
        /// A trigger stays at 1 until set again, since no transition ever consumes it as Unity's
        /// would.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = 1;
    }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
