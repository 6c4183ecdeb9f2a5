// Stand-in for NGUI's widgets and panel: components that hold what the scripts set (text, colour,
// alpha, texture, size, slider value); nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect {
    public Color color = Color.white;
    public int width;
    public int height;
    public override float alpha { get { return color.a; } set { color.a = value; } }
    public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UILabel : UIWidget {
    public string text = string.Empty;
}

public class UISprite : UIWidget {
    public string spriteName;
}

public class UITexture : UIWidget {
    public Texture mainTexture;
    public void MakePixelPerfect() { SetDimensions(mainTexture.width, mainTexture.height); }
}

public class UIPanel : UIRect {
    [SerializeField] private float m_alpha = 1f;
    public override float alpha { get { return m_alpha; } set { m_alpha = value; } }
    public void Show() { gameObject.SetActive(true); }
    public void Hide() { gameObject.SetActive(false); }
}

public class UISlider : MonoBehaviour {
    [SerializeField] private float m_value;
    /// <summary>
    /// Only clamps to 0..1; NGUI's setter also snaps to numberOfSteps and calls onChange.
    /// </summary>
    public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
}

public class UIButton : MonoBehaviour {
}
