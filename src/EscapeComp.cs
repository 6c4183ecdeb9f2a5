// Stand-in for the escape mode's rules.
using System.Collections.Generic;
using System.Linq;

public class EscapeComp : ModeCompBase
{
    public override void Initialize()
    {
        m_type = ModeComponentType.COMP_ESCAPE;
    }

    // The match's agents and the rebirths each has left; GameOver ends the match.
    public bool GameOver;
    public int ResetToBornNum = 3;
    public Dictionary<Agent, int> ResetsLeft = new Dictionary<Agent, int>();

    public void AddAgent(Agent agent)
    {
        ResetsLeft[agent] = ResetToBornNum;
    }

    // True when the dead agent is to be reborn; each rebirth uses one of its resets.
    public bool DeathResetToBorn(Agent agent, AgentActionDeath death, MatchPlayer matchPlayer)
    {
        if (ResetsLeft[agent] == 0) return false;
        ResetsLeft[agent]--;
        return true;
    }

    public int SurviveNum() { return ResetsLeft.Keys.Count(a => a.IsAlive); }
    public int GetHeroResetToBornNum() { int resets; ResetsLeft.TryGetValue(LevelSys.Instance.GetHero(), out resets); return resets; }
}
