// Stand-in for the battle manager: the battle's start, its HUD and boss, and whether the player waits to be
// reborn in a PvP battle.
public class BattleMgr {
    private static BattleMgr m_Ins;
    public static BattleMgr Ins {
        get { return m_Ins ?? (m_Ins = new BattleMgr()); }
    }

    public bool WaitingReborn;

    public void ProccessPVPReborn(bool reborn) {
        WaitingReborn = !reborn;
    }

    // The battle HUD, the boss and the enemies' close-up cards by enemy id.
    public UIBattle uiBattle;
    public Agent Boss;
    public System.Collections.Generic.Dictionary<int, EnemyCloseup> BranchDic = new System.Collections.Generic.Dictionary<int, EnemyCloseup>();

    public Agent GetBoss() {
        return Boss;
    }

    // The battle's start: loads the HUD, hands it the hero's blackboard and tells it the battle UI is up.
    public void StartBattle() {
        UIManager.Instance.LoadUI("UI/Prefab/UIBattle", ui => {
            uiBattle = (UIBattle)ui;
            uiBattle.SetBlackBoard(LevelSys.Instance.GetHero().BlackBoard);
            Messenger.Broadcast("MSG_BATTLEUI_INITED");
        });
    }
}
