// Stand-in for Unity's engine (not Unity): cameras, renderers and UI state; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Camera()
        {
            fieldOfView = 60;
        }

        /// <summary>
        /// The first enabled camera of the scene tagged MainCamera, or null.
        /// </summary>
        public static Camera main
        {
            get { return Engine.SceneComponents<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera"); }
        }

        public float fieldOfView { get; set; }
    }

    public class Renderer : Component
    {
        public Renderer()
        {
            enabled = true;
        }

        public bool enabled { get; set; }
    }

    /// <summary>
    /// Its mesh is missing: a blank placeholder.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class CanvasGroup : Component
    {
        public CanvasGroup()
        {
            interactable = blocksRaycasts = true;
        }

        public bool interactable { get; set; }

        public bool blocksRaycasts { get; set; }
    }
}
