/// <summary>
/// The rules popup: loads its window and shows the title and the text it is given.
/// </summary>
public class UIRuleMgr {
    private static UIRuleMgr instance;
    public static UIRuleMgr Instance {
        get { return instance ?? (instance = new UIRuleMgr()); }
    }

    public void LoadUI(string title, string content) {
        UIManager.Instance.LoadUI("UI/Prefab/RuleInfo", ui => {
            UIRule rule = (UIRule)ui;
            rule.lblTitle.text = title;
            rule.lblContent.text = content;
        });
    }
}

/// <summary>
/// The rules window: its title and text.
/// </summary>
public class UIRule : UIBase {
    public UILabel lblTitle;
    public UILabel lblContent;
}
