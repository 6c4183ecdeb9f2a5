using UnityEngine;

/// <summary>
/// The points-exchange window: its task and exchange items.
/// </summary>
public class UISorceExchangeInfo : MonoBehaviour {
    public class UITaskItem {
        public class Data {
            public string m_tConNameV;
            public string m_sIcoV;
            public string m_tTaskConV;
            public string m_tCurProgressV;
        }
    }

    public class UIIntegralItem {
        public class Data {
            public string m_sIcoV;
            public string m_tConV;
            public string m_tNameV;
            public string m_tResidueV;
        }
    }
}
