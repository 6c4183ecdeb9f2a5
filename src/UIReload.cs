using UnityEngine;

/// <summary>
/// The reload bar: UpdatePro shows it filled by the part of the reload time that has passed; Close
/// hides it.
/// </summary>
public class UIReload : MonoBehaviour
{
    public UISlider bar;

    public void UpdatePro(float timeLeft, float reloadTime)
    {
        gameObject.SetActive(true);
        bar.value = 1 - timeLeft / reloadTime;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
