// Stand-in for UnityEngine.UI's mesh effects (Unity UI package: BaseMeshEffect, Shadow, Outline) and the third-party
// text effects the game's prefabs carry (TextGradient, BetterOutline, GradientColor). They only hold their colours.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
        public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }
    }

    public class Outline : Shadow
    {
    }
}

// A vertical two-colour text gradient effect.
public class TextGradient : UnityEngine.UI.BaseMeshEffect
{
    public UnityEngine.Color topColor = UnityEngine.Color.white;
    public UnityEngine.Color bottomColor = UnityEngine.Color.black;
}

// An outline effect drawn with more samples than UnityEngine.UI.Outline.
public class BetterOutline : UnityEngine.UI.Shadow
{
}

// A two-colour gradient effect on a graphic.
public class GradientColor : UnityEngine.UI.BaseMeshEffect
{
    public UnityEngine.Color firstColor = UnityEngine.Color.white;
    public UnityEngine.Color m_SecondColor = UnityEngine.Color.black;
}
