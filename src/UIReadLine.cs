using UnityEngine;

/// <summary>
/// The trap's loading bar: filled by the time passed over the whole time.
/// </summary>
public class UIReadLine : MonoBehaviour
{
    public UISlider bar;

    public void SetTime(float passTime, float allTime)
    {
        bar.value = passTime / allTime;
    }
}
