// Stands in for UnityEngine.UI.Graphic, MaskableGraphic, Image and Text (uGUI): nothing is drawn; colour,
// sprite, text and font size are kept, and the CanvasRenderer cross-fades run over the frames as in Unity.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        int m_TweenId;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Unity requires a CanvasRenderer beside every Graphic.
        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        // As Unity's ColorTween/TweenRunner: the renderer colour moves from its current value to the
        // target over `duration`; a new fade replaces the running one; on an inactive object it jumps.
        void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer r = canvasRenderer;
            if (!useRGB && !useAlpha)
                return;
            int id = ++m_TweenId;
            Color start = r.GetColor();
            if (start.Equals(targetColor))
                return;
            if (!gameObject.activeInHierarchy)
            {
                SetTweenColor(r, start, targetColor, 1f, useRGB, useAlpha);
                return;
            }
            StartCoroutine(ColorTween(r, id, start, targetColor, duration, ignoreTimeScale, useRGB, useAlpha));
        }

        IEnumerator ColorTween(CanvasRenderer r, int id, Color start, Color target, float duration, bool ignoreTimeScale, bool useRGB, bool useAlpha)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                if (id != m_TweenId)
                    yield break;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                SetTweenColor(r, start, target, Mathf.Clamp01(elapsed / duration), useRGB, useAlpha);
                yield return null;
            }
            if (id == m_TweenId)
                SetTweenColor(r, start, target, 1f, useRGB, useAlpha);
        }

        static void SetTweenColor(CanvasRenderer r, Color start, Color target, float t, bool useRGB, bool useAlpha)
        {
            Color c = Color.Lerp(start, target, t);
            if (!useRGB) { c.r = start.r; c.g = start.g; c.b = start.b; }
            if (!useAlpha) c.a = start.a;
            r.SetColor(c);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = string.Empty;
        int m_FontSize = 14;

        // As in Unity, null is kept as an empty string.
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }
}
