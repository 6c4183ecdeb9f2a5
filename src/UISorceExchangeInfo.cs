/*
 * Fills the points-exchange window's two lists. CreateTask and CreateIntegral destroy the previous
 * rows, clone the row template once per data entry, and fill the new rows. upTask and upIntegral
 * only refill the existing rows, so they need at least as many rows as entries, as made by the
 * last Create call. Each row copies its display strings from the data's m_uiItemdata and takes its
 * state text from StateText, indexed by m_ScheduleType.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The points-exchange window: a tab of tasks and a tab of exchange items, built from the item templates.
/// </summary>
public class UISorceExchangeInfo : UIBase {
    // The button text for each SorceExchangeMag.ItemBtnType.
    private static readonly string[] StateText = { "未完成", "领取", "已领取" };

    public class UITaskItem : MonoBehaviour {
        public class Data {
            public string m_tConNameV;
            public string m_sIcoV;
            public string m_tTaskConV;
            public string m_tCurProgressV;
        }

        public int m_id;
        public GameObject m_bReceive;
        public UILabel m_tConName;
        public UISprite m_sIco;
        public UILabel m_tTaskCon;
        public UILabel m_tCurProgress;
        public UILabel m_tState;

        public void Set(SorceExchangeMag.TaskInfoData data) {
            m_id = data.m_id;
            m_tConName.text = data.m_uiItemdata.m_tConNameV;
            m_sIco.spriteName = data.m_uiItemdata.m_sIcoV;
            m_tTaskCon.text = data.m_uiItemdata.m_tTaskConV;
            m_tCurProgress.text = data.m_uiItemdata.m_tCurProgressV;
            // m_ScheduleType, read as an int, must be 0, 1 or 2, the indexes of StateText.
            m_tState.text = StateText[(int)data.m_ScheduleType];
        }
    }

    public class UIIntegralItem : MonoBehaviour {
        public class Data {
            public string m_sIcoV;
            public string m_tConV;
            public string m_tNameV;
            public string m_tResidueV;
        }

        public int m_id;
        public GameObject m_bIntegral;
        public UISprite m_sIco;
        public UILabel m_tCon;
        public UILabel m_tName;
        public UILabel m_tResidue;
        public UILabel m_tState;

        public void Set(SorceExchangeMag.IntegraInfoData data) {
            m_id = data.m_id;
            m_sIco.spriteName = data.m_uiItemdata.m_sIcoV;
            m_tCon.text = data.m_uiItemdata.m_tConV;
            m_tName.text = data.m_uiItemdata.m_tNameV;
            m_tResidue.text = data.m_uiItemdata.m_tResidueV;
            // Same StateText lookup as the task row, so the same range of 0 to 2 applies.
            m_tState.text = StateText[(int)data.m_ScheduleType];
        }
    }

    public UIButton m_bTask;
    public UIButton m_bIntegral;
    public UIButton m_bRules;
    public UIButton m_bClose;
    public GameObject m_taskInfo;
    public GameObject m_integralInfo;
    public GameObject m_IntegralicoBg;
    public UISprite m_taskbg;
    public UISprite m_integralbg;
    public UILabel m_tActiveIntegral;
    public UITaskItem m_taskItem;
    public UIIntegralItem m_integralItem;
    public List<UITaskItem> m_lisTaskItem = new List<UITaskItem>();
    public List<UIIntegralItem> m_lisIntegralItem = new List<UIIntegralItem>();

    public void CreateTask(List<SorceExchangeMag.TaskInfoData> datas) {
        // The rows are rebuilt to match the list's length before they are filled; an empty list
        // leaves no rows.
        m_lisTaskItem = Create(m_taskItem, m_lisTaskItem, datas.Count);
        upTask(datas);
    }

    public void CreateIntegral(List<SorceExchangeMag.IntegraInfoData> datas) {
        m_lisIntegralItem = Create(m_integralItem, m_lisIntegralItem, datas.Count);
        upIntegral(datas);
    }

    public void upTask(List<SorceExchangeMag.TaskInfoData> datas) {
        // Row i shows entry i. When there are more rows than entries, the extra rows keep their
        // old contents.
        for (int i = 0; i < datas.Count; i++) {
            m_lisTaskItem[i].Set(datas[i]);
        }
    }

    public void upIntegral(List<SorceExchangeMag.IntegraInfoData> datas) {
        for (int i = 0; i < datas.Count; i++) {
            m_lisIntegralItem[i].Set(datas[i]);
        }
    }

    // Replaces the old items with count copies of the (inactive) template, beside it.
    private static List<T> Create<T>(T template, List<T> old, int count) where T : Component {
        foreach (T item in old) {
            // Destroy takes effect only after the current frame, so the old rows are still in the
            // hierarchy while the new ones are created.
            Destroy(item.gameObject);
        }
        var items = new List<T>();
        for (int i = 0; i < count; i++) {
            // Clones go under the template's parent, in the same container. The template itself is
            // left alone as the source for later rebuilds.
            T item = Instantiate(template, template.transform.parent);
            item.gameObject.SetActive(true);
            items.Add(item);
        }
        return items;
    }
}
