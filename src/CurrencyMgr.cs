/// <summary>
/// The player's money: the total paid so far, which no purchase in these scripts adds to.
/// </summary>
public class CurrencyMgr {
	private static CurrencyMgr m_Instance;
	public static CurrencyMgr Instance {
		get { return m_Instance ?? (m_Instance = new CurrencyMgr()); }
	}

	public float TotalCostRMB;
}
