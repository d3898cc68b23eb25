// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer, CanvasScaler and GraphicRaycaster: state holders; a root overlay canvas covers the screen (world position = screen pixels), the scaler computes Unity's scale factor, the raycaster hit-tests rects.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private static Material s_DefaultMaterial;
        private float m_ScaleFactor = 1f;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public int sortingLayerID { get; set; }
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = value > 0f ? value : 1f; Drive(); } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) root = c;
                }
                return root;
            }
        }
        public bool isRootCanvas => rootCanvas == this;

        /// <summary>
        /// Unity's default canvas material uses the UI/Default shader. This stub's material has no
        /// shader.
        /// </summary>
        public static Material GetDefaultCanvasMaterial() => s_DefaultMaterial ?? (s_DefaultMaterial = new Material((Shader)null) { name = "Default UI Material" });

        // A root Screen Space - Overlay canvas sits at the screen centre, scaled by its scale factor, as Unity drives it.
        private void Drive()
        {
            // Unlike Unity, the root canvas's RectTransform size is never set to the screen size
            // divided by the scale factor. Only its position and scale are driven.
            if (renderMode != RenderMode.ScreenSpaceOverlay || transform.parent != null) return;
            transform.localPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            transform.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
        }

        private void OnEnable() => Drive();
        private void LateUpdate() => Drive();
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }

        // Walks from `t` up through the enabled CanvasGroups, as Unity combines them (stopping at one that ignores its parents).
        internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> test)
        {
            for (; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g == null || !g.enabled) continue;
                    if (!test(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;
        public bool cull { get; set; }
        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) { Color c = m_Color; c.a = alpha; m_Color = c; }
        public float GetAlpha() => m_Color.a;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] protected ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;

        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected override void OnDisable() { Canvas c = GetComponent<Canvas>(); if (c != null) c.scaleFactor = 1f; base.OnDisable(); }
        protected virtual void Update() => Handle();

        protected virtual void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            // World-space canvases are skipped entirely here. Unity instead sets their scale
            // factor from the scaler's dynamic pixels per unit.
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            float scale = 1f;
            // ConstantPhysicalSize leaves the scale at 1 in this stub, whereas Unity derives it
            // from Screen.dpi and the scaler's target DPI.
            if (m_UiScaleMode == ScaleMode.ConstantPixelSize) scale = m_ScaleFactor;
            else if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
            {
                float sx = Screen.width / m_ReferenceResolution.x, sy = Screen.height / m_ReferenceResolution.y;
                if (m_ScreenMatchMode == ScreenMatchMode.Expand) scale = Mathf.Min(sx, sy);
                else if (m_ScreenMatchMode == ScreenMatchMode.Shrink) scale = Mathf.Max(sx, sy);
                else scale = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(sx, 2f), Mathf.Log(sy, 2f), m_MatchWidthOrHeight));
            }
            canvas.scaleFactor = scale;
            canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
        }
    }

    // Hits the canvas's raycast-target Graphics whose rect contains the pointer; later siblings (drawn on top) come first.
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas canvas => GetComponent<Canvas>();

        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null) return;
            Camera cam = eventCamera;
            Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
            var hits = new List<RaycastResult>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (g == null || !g.raycastTarget || !g.isActiveAndEnabled || g.canvasRenderer.cull || g.canvas != c) continue;
                if (g.rectTransform == null || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                if (!g.Raycast(eventData.position, cam)) continue;
                // Here depth is the graphic's index in GetComponentsInChildren order rather than
                // Unity's Graphic.depth, and Unity's blocking-object and reversed-graphic checks
                // are absent. So with the pointer over a child at index 2 and its parent at index
                // 0, the child is appended first.
                hits.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i, sortingLayer = c.sortingLayerID, sortingOrder = c.sortingOrder,
                    screenPosition = eventData.position, worldPosition = g.transform.position, worldNormal = -g.transform.forward,
                });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            for (int i = 0; i < hits.Count; i++) { RaycastResult r = hits[i]; r.index = resultAppendList.Count; resultAppendList.Add(r); }
        }
    }
}
