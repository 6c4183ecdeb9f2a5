using UnityEngine;

/// <summary>
/// The crosshair: one child per sight type; Show shows the current type's child, Hide hides them all,
/// and SetColor tints every sprite of the sight.
/// </summary>
public class MuzzleSight : MonoBehaviour
{
    public enum SightType
    {
        Normal,
        VehiclerBigGun,
        VehiclerSmallGun,
    }

    // Indexed by SightType.
    public GameObject[] sights;
    private SightType m_type;
    private bool m_hidden;

    public void Show()
    {
        m_hidden = false;
        Apply();
    }

    public void Hide()
    {
        m_hidden = true;
        Apply();
    }

    public void SetSightType(SightType type)
    {
        m_type = type;
        Apply();
    }

    public void SetColor(Color color)
    {
        foreach (var sprite in GetComponentsInChildren<UISprite>(true))
            sprite.color = color;
    }

    public void SetAgentBlackBoard(AgentBlackBoard blackBoard)
    {
        DectSightType(blackBoard.GunData);
    }

    // A gun in hand aims with the normal sight.
    public void DectSightType(GunData gun)
    {
        SetSightType(SightType.Normal);
    }

    private void Apply()
    {
        for (int i = 0; i < sights.Length; i++)
            sights[i].SetActive(!m_hidden && i == (int)m_type);
    }
}
