// Stand-ins for NGUI's widgets: UIWidget (colour, alpha, depth, size centred on the transform,
// corners, visibility), UILabel (text), UISprite (sprite name, fill) and UITexture (texture, uv
// rect). They keep their state; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    protected Color mColor = Color.white;
    protected int mWidth = 100;
    protected int mHeight = 100;
    protected int mDepth;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    /// <summary>Width in pixels, at least 2.</summary>
    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(2, value); }
    }

    /// <summary>Height in pixels, at least 2.</summary>
    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(2, value); }
    }

    /// <summary>Draw order within the panel: higher is in front (and takes the touch first).</summary>
    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>The panel that holds this widget.</summary>
    internal UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

    /// <summary>Corners around the transform's position (the widget is centred on it).</summary>
    public override Vector3[] worldCorners
    {
        get
        {
            float x = mWidth * 0.5f, y = mHeight * 0.5f;
            return NGUIMath.WorldCorners(transform, -x, -y, x, y);
        }
    }

    /// <summary>Enabled, active, not fully transparent, and inside its panel's clip region if the
    /// panel clips.</summary>
    public bool isVisible
    {
        get
        {
            if (!enabled || !gameObject.activeInHierarchy || finalAlpha <= 0.001f) return false;
            UIPanel p = panel;
            return p == null || p.IsVisible(this);
        }
    }

    protected override void OnAnchor(float left, float bottom, float right, float top)
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round((left + right) * 0.5f);
        pos.y = Mathf.Round((bottom + top) * 0.5f);
        transform.localPosition = pos;
        width = Mathf.RoundToInt(right - left);
        height = Mathf.RoundToInt(top - bottom);
    }
}

public class UILabel : UIWidget
{
    string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UISprite : UIWidget
{
    string mSpriteName;
    float mFillAmount = 1f;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    /// <summary>How much of a filled sprite shows, 0 to 1.</summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UITexture : UIWidget
{
    Texture mTexture;
    Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    /// <summary>The part of the texture shown, in UV coordinates.</summary>
    public Rect uvRect
    {
        get { return mRect; }
        set { mRect = value; }
    }
}
