// Stand-in for Unity's UI Graphics (Graphic, Image, RawImage, Text), Font and TextMesh: state holders that draw nothing; CrossFadeColor/CrossFadeAlpha tween the CanvasRenderer colour over frames.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Holds the colour, material, sprite and text settings of UI graphics but draws nothing; only
    /// the cross-fades change anything, by moving the CanvasRenderer colour frame by frame in a
    /// coroutine.
    /// </summary>
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    public sealed class Font : Object
    {
        public Font() { }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [NonSerialized] private CanvasRenderer m_CanvasRenderer;
        [NonSerialized] private Coroutine m_Tween;

        public static Material defaultGraphicMaterial => Canvas.GetDefaultCanvasMaterial();
        public virtual Color color { get => m_Color; set { if (m_Color.Equals(value)) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public virtual Material materialForRendering => material;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>();
                if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// The three dirty hooks have empty bodies here, so changing a property schedules no
        /// rebuild, unlike Unity, which registers the graphic with the CanvasUpdateRegistry.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        /// <summary>
        /// sp and eventCamera are ignored here; Unity also asks the ICanvasRaycastFilter components
        /// met on the way up whether the point is valid.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled && CanvasGroup.Allows(transform, g => g.blocksRaycasts);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (canvasRenderer == null || (!useRGB && !useAlpha)) return;
            Color start = canvasRenderer.GetColor();
            if (m_Tween != null) { StopCoroutine(m_Tween); m_Tween = null; }
            if (start.Equals(targetColor)) return;
            Action<float> apply = pct =>
            {
                Color c = Color.Lerp(start, targetColor, pct);
                if (!useRGB) { c.r = start.r; c.g = start.g; c.b = start.b; }
                if (!useAlpha) c.a = start.a;
                canvasRenderer.SetColor(c);
            };
            if (duration <= 0f || !gameObject.activeInHierarchy) { apply(1f); return; }
            m_Tween = StartCoroutine(Tween(apply, duration, ignoreTimeScale));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        private IEnumerator Tween(Action<float> apply, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                apply(Mathf.Clamp01(elapsed / duration));
                yield return null;
            }
            apply(1f);
            m_Tween = null;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : sprite; set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type { get => m_Type; set => m_Type = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetMaterialDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private float m_LineSpacing = 1f;

        public virtual string text { get => m_Text; set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public Font font { get => m_Font; set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }

        // Estimates: a glyph is half the font size wide and a line is the font size times the line spacing high.
        private string PlainText => m_RichText ? System.Text.RegularExpressions.Regex.Replace(m_Text ?? "", "<[^>]*>", "") : (m_Text ?? "");
        private float CharWidth => m_FontSize * 0.5f;

        /// <summary>
        /// Unlike Unity, which lays the text out with the font's real metrics, this counts wrapped
        /// lines: width 70 at size 14 fits 10 glyphs a line, so 25 characters take 3 lines, 42
        /// units high at spacing 1.
        /// </summary>
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int perLine = m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f ? Math.Max(1, (int)(width / CharWidth)) : int.MaxValue;
                int lines = 0;
                foreach (string line in PlainText.Split('\n')) lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
                return lines * m_FontSize * Mathf.Abs(m_LineSpacing);
            }
        }
    }
}
