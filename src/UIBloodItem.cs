using UnityEngine;

/// <summary>
/// A floating health bar: a name label and a slider of health over maximum.
/// </summary>
public class UIBloodItem : MonoBehaviour
{
    public UILabel label;
    public UISlider slider;

    public void Init(string name, float health, float maxHealth)
    {
        label.text = name;
        slider.value = health / maxHealth;
    }
}
