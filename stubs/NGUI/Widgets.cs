// Stand-in for the NGUI interface kit: widgets, labels, sprites, textures and panels keep their state; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    // An anchor side: a relative position on the target plus a pixel offset (a struct, so copies of an object get their own).
    public struct AnchorPoint
    {
        public float relative;
        public int absolute;
    }

    public AnchorPoint leftAnchor, rightAnchor, bottomAnchor, topAnchor;

    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public override float alpha { get { return color.a; } set { color.a = value; } }
}

public abstract class UIBasicSprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName = "";
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UILabel : UIWidget
{
    public string text = "";
    public NGUIText.Alignment alignment;
    public UIFont bitmapFont;
    public Color effectColor = Color.black;
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UIFont : MonoBehaviour { }

public class UIAtlas : MonoBehaviour { }

public class UIPanel : UIRect
{
    float mAlpha = 1f;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}
