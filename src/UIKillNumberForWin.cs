using UnityEngine;

/// <summary>
/// The kill target of a "kill N enemies" level: shows the number to kill.
/// </summary>
public class UIKillNumberForWin : MonoBehaviour
{
    public UILabel label;

    public void SetNeedKillNumber(int num)
    {
        label.text = num.ToString();
    }
}
