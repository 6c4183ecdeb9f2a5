using System;
using UnityEngine;

/// <summary>
/// An on/off switch of the HUD: shows its "on" or "off" child; a click flips it and hands the new
/// state to the callback given in SetState.
/// </summary>
public class UIDefSwitch : MonoBehaviour
{
    public GameObject on;
    public GameObject off;
    private bool m_isOn;
    private Action<bool> m_onChange;

    public void SetState(bool isOn, Action<bool> onChange)
    {
        m_onChange = onChange;
        SetOnOff(isOn);
    }

    public void SetOnOff(bool isOn)
    {
        m_isOn = isOn;
        on.SetActive(isOn);
        off.SetActive(!isOn);
    }

    void OnClick()
    {
        SetOnOff(!m_isOn);
        if (m_onChange != null)
            m_onChange(m_isOn);
    }
}
