using UnityEngine;

/// <summary>
/// The notice popup: the notice's text and its close button.
/// </summary>
public class UIGameNotice : UIBase {
    public UILabel lblContent;
    public GameObject btnclose;
}
