// Stand-in for the escape mode's rules.
public class EscapeComp : ModeCompBase
{
    public override void Initialize()
    {
        m_type = ModeComponentType.COMP_ESCAPE;
    }
}
