using UnityEngine;

/// <summary>
/// Shows short tips to the player; the last one stays in TipText.
/// </summary>
public class TipMgr {
    private static TipMgr instance;
    public static TipMgr Instance {
        get { return instance ?? (instance = new TipMgr()); }
    }

    public string TipText { get; private set; }

    public void SetNetTipInfo(int retCode) {
        TipText = string.Format("网络错误({0})", retCode);
        Debug.Log(TipText);
    }
}
