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

public class CustomVictoryComp
{
    public VictoryCondition curCondition;

    public VictoryCondition GetCurCondition()
    {
        return curCondition;
    }
}
