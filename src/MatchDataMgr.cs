using System.Collections.Generic;

/// <summary>
/// One player of the current match, as the match hands it over.
/// </summary>
public class MatchPlayer {
    public bool isOwn;
    public string name;
    public int model_id;
    public int hp;
    public int gun_id;
    public int damage;
    public int ai_id;
}

/// <summary>
/// The players of the current match.
/// </summary>
public class MatchDataMgr {
    private static MatchDataMgr m_Instance;
    public static MatchDataMgr Instance {
        get { return m_Instance ?? (m_Instance = new MatchDataMgr()); }
    }

    private List<MatchPlayer> m_MatchDataList = new List<MatchPlayer>();

    public List<MatchPlayer> GetMatchDataList() {
        return m_MatchDataList;
    }
}
