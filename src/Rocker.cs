using UnityEngine;

/// <summary>
/// An on-screen stick of the battle HUD: while pressed, it raises RockerEvent every frame with its axis
/// (the touch's offset from its centre over radius, at most 1 long) and moves its thumb by it; the
/// release raises it once more with isPress false and puts the thumb back.
/// </summary>
public class Rocker : MonoBehaviour
{
    public delegate void RockerHandler(Rocker rocker);
    public static event RockerHandler RockerEvent;

    public float radius = 100f;
    public Transform thumb;
    public UISprite centerSprite;
    public bool isPress;
    public Vector2 axis;
    private UICamera.MouseOrTouch m_touch;

    public void SetCenterSp(string spriteName)
    {
        centerSprite.spriteName = spriteName;
    }

    void OnPress(bool pressed)
    {
        m_touch = pressed ? UICamera.currentTouch : null;
        isPress = pressed;
        axis = Vector2.zero;
        thumb.localPosition = Vector3.zero;
        if (!pressed && RockerEvent != null)
            RockerEvent(this);
    }

    void Update()
    {
        if (m_touch == null)
            return;
        Vector2 center = UICamera.mainCamera.WorldToScreenPoint(transform.position);
        axis = (m_touch.pos - center) / radius;
        if (axis.magnitude > 1)
            axis /= axis.magnitude;
        thumb.localPosition = axis * radius;
        if (RockerEvent != null)
            RockerEvent(this);
    }
}
