// The hall (the lobby): holds the notice waiting to be shown and the main menu.
public class HallSys {
    private static HallSys instance;
    public static HallSys Instance {
        get { return instance ?? (instance = new HallSys()); }
    }

    public tf.NoticeInfo noticeInfo;
    private readonly UIMainMenu m_mainMenu = new UIMainMenu();

    public UIMainMenu GetUIMainMenu() {
        return m_mainMenu;
    }
}

public class UIMainMenu {
    public bool m_showEff = true;

    public void isShowEff(bool show) {
        m_showEff = show;
    }
}
