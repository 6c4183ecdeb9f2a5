// Stand-in for the PvP mode's enemy manager: the match player behind each enemy agent.
using System.Collections.Generic;

public class PVPEnemyMgrComp : ModeCompBase
{
    public readonly Dictionary<Agent, MatchPlayer> matchAgents = new Dictionary<Agent, MatchPlayer>();

    public override void Initialize()
    {
        m_type = ModeComponentType.COMP_ENEMYMGR;
    }

    public MatchPlayer GetMatchData(Agent agent)
    {
        return matchAgents[agent];
    }
}
