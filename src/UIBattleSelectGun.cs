using UnityEngine;

/// <summary>
/// The spare gun's slot of the weapon pack: shows the gun's icon texture.
/// </summary>
public class UIBattleSelectGun : MonoBehaviour
{
    public UITexture icon;

    public void SetIcon(string name)
    {
        icon.mainTexture = Resources.Load<Texture>(name);
    }
}
