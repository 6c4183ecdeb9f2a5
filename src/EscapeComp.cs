// Stand-in for the escape mode's rules.
public class EscapeComp : ModeCompBase
{
    public override void Initialize()
    {
        m_type = ModeComponentType.COMP_ESCAPE;
    }

    // The players of the match and the hero's rebirths left.
    public readonly System.Collections.Generic.List<Agent> agents = new System.Collections.Generic.List<Agent>();
    public int heroResetToBornNum;

    public int SurviveNum() { return agents.FindAll(a => a.IsAlive).Count; }
    public int GetHeroResetToBornNum() { return heroResetToBornNum; }
}
