using Net.HttpHelper;
using tf;
using UnityEngine;

/// <summary>
/// The hall scene's start: builds the event center from the server's running events, loads the running
/// points-exchange event's details and shows the server's notice.
/// </summary>
public class HallStart : MonoBehaviour {
    void Start() {
        DataStatistics.Instance.Init();
        new OperateCenter();
        HH.SendMsg(CSCmdType.CS_GET_ACTIVE_CENTER_REQ, null, msg => {
            CSGetActiveCenterRes res = msg.Body<CSGetActiveCenterRes>();
            OperateCenter.Instance.SetActiveCenter(res, res.timestamp);
            // The running points-exchange event's details, as opening its window loads them, so that kills count.
            if (SorceExchangeMag.Ins.IsOpen()) {
                HH.SendMsg(CSCmdType.CS_GET_ACTIVE_INFO_REQ, new CSGetActiveInfoReq { active_type = (int)SorceExchangeMag.Ins.CurActiveType },
                    info => {
                        CSGetActiveInfoRes detail = info.Body<CSGetActiveInfoRes>();
                        if (detail != null) {
                            SorceExchangeMag.Ins.OnNetInfo(detail);
                        }
                    });
            }
        });
        HH.SendMsg(CSCmdType.CS_GET_NOTICE_REQ, null, msg => {
            HallSys.Instance.noticeInfo = msg.Body<NoticeInfo>();
            if (HallSys.Instance.noticeInfo != null) {
                GameNoticeMgr.Instance.LoadUI();
            }
        });
        DataStatistics.StatisticsMainWindowEnter();
    }
}
