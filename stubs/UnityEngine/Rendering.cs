// Stand-in for UnityEngine (Unity's engine API): the rendering components as holders of their settings
// (nothing is drawn): Renderer, SpriteRenderer, LineRenderer, Camera (Camera.main is the first live,
// active, enabled camera tagged MainCamera; screen points convert as for an orthographic camera),
// Canvas, CanvasGroup; SortingGroup and ShadowCastingMode (UnityEngine.Rendering); and the namespace
// UnityEngine.SocialPlatforms.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private int m_SortingOrder;
        [SerializeField]
        private Material m_Material;
        [SerializeField]
        private bool m_ReceiveShadows = true;
        [SerializeField]
        private ShadowCastingMode m_CastShadows = ShadowCastingMode.On;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>
        /// Returns and sets the stored material itself, whereas Unity's material getter gives this
        /// renderer its own copy of the material. As a result, a change made through it here
        /// reaches every renderer that holds the same material.
        /// </summary>
        public Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public bool receiveShadows
        {
            get { return m_ReceiveShadows; }
            set { m_ReceiveShadows = value; }
        }

        public ShadowCastingMode shadowCastingMode
        {
            get { return m_CastShadows; }
            set { m_CastShadows = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public enum LineAlignment
    {
        View = 0,
        TransformZ = 1
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = new Vector3[0];
        [SerializeField]
        private bool m_UseWorldSpace = true;
        [SerializeField]
        private LineAlignment m_Alignment;
        [SerializeField]
        private Color m_StartColor = Color.white;
        [SerializeField]
        private Color m_EndColor = Color.white;
        [SerializeField]
        private float m_StartWidth = 1f;
        [SerializeField]
        private float m_EndWidth = 1f;

        public bool useWorldSpace
        {
            get { return m_UseWorldSpace; }
            set { m_UseWorldSpace = value; }
        }

        public LineAlignment alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public Color endColor
        {
            get { return m_EndColor; }
            set { m_EndColor = value; }
        }

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        /// <summary>Copies as many positions as positionCount holds, as Unity does.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (var i = 0; i < m_Positions.Length && i < positions.Length; i++)
            {
                m_Positions[i] = positions[i];
            }
        }
    }

    /// <summary>A camera as a holder; screen points convert as for an orthographic camera.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private float m_OrthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (var go in LiveObjects.gameObjects)
                {
                    if (!go.isDestroyed && go.CompareTag("MainCamera") && go.activeInHierarchy)
                    {
                        var camera = go.GetComponent<Camera>();
                        if (camera != null && camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        private float unitsPerPixel
        {
            get { return Screen.height > 0 ? m_OrthographicSize * 2f / Screen.height : 0f; }
        }

        /// <summary>Screen pixels to world units: the screen centre is the camera position, the height is 2 * orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var scale = unitsPerPixel;
            if (scale == 0f)
            {
                return Vector3.zero;
            }
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / scale + Screen.width / 2f, local.y / scale + Screen.height / 2f, local.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private int m_SortingOrder;
        [SerializeField]
        private bool m_OverrideSorting;
        [SerializeField]
        private Camera m_Camera;
        [SerializeField]
        private string m_SortingLayerName = "Default";

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        /// <summary>Nothing is laid out or rebuilt in the stand-in.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }

    public sealed class SortingGroup : Behaviour
    {
        [SerializeField]
        private int m_SortingOrder;

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Only the namespace is used by the game (a using line); this keeps it in existence.</summary>
    public interface ILocalUser
    {
        /// <summary>
        /// Declares only authenticated. Unity's ILocalUser also extends IUserProfile and declares
        /// Authenticate, LoadFriends, friends and underage.
        /// </summary>
        bool authenticated { get; }
    }
}
