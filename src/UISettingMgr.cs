// Stand-in for the settings window's manager: LoadUI marks the window as loaded (no window is built).
public class UISettingMgr
{
    public static readonly UISettingMgr Instance = new UISettingMgr();
    public bool isLoaded;

    public void LoadUI()
    {
        isLoaded = true;
    }
}
