// Stand-in for the battle manager: holds whether the player waits to be reborn in a PvP battle.
public class BattleMgr {
    private static BattleMgr m_Ins;
    public static BattleMgr Ins {
        get { return m_Ins ?? (m_Ins = new BattleMgr()); }
    }

    public bool WaitingReborn;

    public void ProccessPVPReborn(bool reborn) {
        WaitingReborn = !reborn;
    }
}
