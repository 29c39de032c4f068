// Stands in for UnityEngine.CanvasRenderer (UI module): nothing is drawn; it keeps the colour and alpha
// that Graphic.CrossFadeColor/CrossFadeAlpha move over the frames.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;

        public Color GetColor() { return m_Color; }
        public void SetColor(Color color) { m_Color = color; }
        public float GetAlpha() { return m_Color.a; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
    }
}
