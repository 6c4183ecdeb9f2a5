// Stand-in for the play mode's victory component: holds the level's current victory condition.
public enum VictoryConditionType
{
    KillApointEnemy,
    TriggerFinish,
    KillEnemyNumber,
}

public class VictoryCondition
{
    public VictoryConditionType id;
    public string[] param;
}

public class CustomVictoryComp : ModeCompBase
{
    public VictoryCondition curCondition;

    public override void Initialize()
    {
        m_type = ModeComponentType.COMP_VICTORY;
    }

    public VictoryCondition GetCurCondition()
    {
        return curCondition;
    }
}
