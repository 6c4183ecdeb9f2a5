using System;
using UnityEngine;

/// <summary>
/// 警告控制器.
/// </summary>
public class GameNoticeMgr
{
    private static GameNoticeMgr instance;

    /// <summary>
    /// Created lazily on first access. This is a plain class, not a component.
    /// </summary>
    public static GameNoticeMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameNoticeMgr();
            }
            return instance;
        }
    }

    private UIGameNotice uiNotice;
	public Action m_Close;
	public bool m_Activation;

	
    public void LoadUI()
    {
        if (uiNotice == null)
        {
            UIManager.Instance.LoadUI("UI/Prefab/GameNotice", loadNotice);
			// Set when the load is requested, before loadNotice runs.
			m_Activation = true;
        }
    }
    
    private void loadNotice(UIBase obj)
    {
        uiNotice = obj as UIGameNotice;
        uiNotice.lblContent.text = HallSys.Instance.noticeInfo.content;
        // Cleared after copying, so each notice is shown once. loadNotice needs noticeInfo set.
        HallSys.Instance.noticeInfo = null; 
        UIEventListener.Get(uiNotice.btnclose).onClick += this.CloseSelf;
    }

    private void CloseSelf(GameObject go)
    {
		// The close callback runs once and is then cleared, so it cannot fire for a later notice.
		if(m_Close!=null)
		{
			m_Close();
			m_Close=null;
		}
        uiNotice.Close(20f);
        uiNotice = null;
        m_Activation = false;
    }
}
