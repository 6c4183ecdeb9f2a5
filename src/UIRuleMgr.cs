// Plain stand-in for the rules popup: holds the title and the text it was last asked to show.
public class UIRuleMgr {
    private static UIRuleMgr instance;
    public static UIRuleMgr Instance {
        get { return instance ?? (instance = new UIRuleMgr()); }
    }

    public string Title { get; private set; }
    public string Content { get; private set; }

    public void LoadUI(string title, string content) {
        Title = title;
        Content = content;
    }
}
