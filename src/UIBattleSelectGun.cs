using UnityEngine;

/// <summary>
/// The spare gun's slot of the weapon pack: shows the gun's icon texture.
/// </summary>
public class UIBattleSelectGun : MonoBehaviour
{
    public UITexture icon;

    public void SetIcon(string name)
    {
        UIHelper.LoadTexture(name, texture => icon.mainTexture = texture);
    }
}
