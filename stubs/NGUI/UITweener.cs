// Stand-in for NGUI's tweens: while enabled, Update moves the factor by Time.deltaTime / duration
// toward the end of the play direction, applies from..to, and at the end disables itself and calls
// the finished callbacks.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
    public float duration = 1f;
    private float m_factor;
    private bool m_forward = true;
    private Action m_onFinished;

    public void AddOnFinished(Action callback) { m_onFinished += callback; }
    public void PlayForward() { m_forward = true; enabled = true; }
    public void PlayReverse() { m_forward = false; enabled = true; }

    public void ResetToBeginning() {
        m_factor = m_forward ? 0f : 1f;
        Apply(m_factor);
    }

    void Update() {
        m_factor = Mathf.Clamp01(m_factor + (m_forward ? 1f : -1f) * Time.deltaTime / duration);
        Apply(m_factor);
        if (m_factor == (m_forward ? 1f : 0f)) {
            enabled = false;
            if (m_onFinished != null) m_onFinished();
        }
    }

    protected abstract void Apply(float factor);
}

public class TweenAlpha : UITweener {
    public float from;
    public float to;
    protected override void Apply(float factor) { GetComponent<UIRect>().alpha = Mathf.Lerp(from, to, factor); }
}

public class TweenPosition : UITweener {
    public Vector3 from;
    public Vector3 to;
    protected override void Apply(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}
