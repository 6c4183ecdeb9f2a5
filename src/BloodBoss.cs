using System;
using UnityEngine;

/// <summary>
/// The boss bar: the boss's health split into equal bars; the slider shows the bar being emptied and
/// the count label "xN" how many bars are left.
/// </summary>
public class BloodBoss : MonoBehaviour
{
    public UILabel label;
    public UISlider slider;
    public UILabel count;
    private float m_barHealth;

    public void SetBossBlood(string name, int bars, float maxHealth)
    {
        label.text = name;
        m_barHealth = maxHealth / bars;
        Refresh(maxHealth);
    }

    public void Refresh(float health)
    {
        int left = (int)Math.Ceiling(health / m_barHealth);
        slider.value = left > 0 ? (health - (left - 1) * m_barHealth) / m_barHealth : 0;
        count.text = "x" + left;
    }
}
