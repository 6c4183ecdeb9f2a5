// Stand-in for the game server: keeps the events it is given and answers the requests HH sends (an event's
// info by type; exchange award, counting down each reward's remaining exchanges; phone uploads, kept; the
// event center with the server's time; the notice).
using System.Collections.Generic;
using tf;

public static class GameServer {
    public const int RetNoneLeft = 1;
    private static readonly Dictionary<int, CSGetActiveInfoRes> m_actives = new Dictionary<int, CSGetActiveInfoRes>();
    public static readonly List<CSUploadPhoneReq> Uploads = new List<CSUploadPhoneReq>();
    public static readonly CSGetActiveCenterRes Center = new CSGetActiveCenterRes();
    public static NoticeInfo Notice;

    public static void SetActive(CSGetActiveInfoRes info) { m_actives[info.active_type] = info; }

    public static Net.Message Handle(Net.Message req) {
        switch (req.Cmd) {
            case CSCmdType.CS_GET_ACTIVE_INFO_REQ:
                CSGetActiveInfoRes info;
                m_actives.TryGetValue(req.Body<CSGetActiveInfoReq>().active_type, out info);
                return new Net.Message(req.Cmd, info);
            case CSCmdType.CS_EXCHANGE_AWARD_REQ:
                return new Net.Message(req.Cmd, Exchange(req.Body<CSExchangeAwardReq>()));
            case CSCmdType.CS_GET_ACTIVE_CENTER_REQ:
                Center.timestamp = (uint)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return new Net.Message(req.Cmd, Center);
            case CSCmdType.CS_GET_NOTICE_REQ:
                return new Net.Message(req.Cmd, Notice);
            case CSCmdType.CS_UPLOAD_PHONE_REQ:
                Uploads.Add(req.Body<CSUploadPhoneReq>());
                return new Net.Message(req.Cmd, null);
        }
        return null;
    }

    private static CSExchangeAwardRes Exchange(CSExchangeAwardReq req) {
        var res = new CSExchangeAwardRes { RetCode = RetNoneLeft };
        CSGetActiveInfoRes info;
        if (m_actives.TryGetValue(req.active_type, out info) && info.colle_active_info.active_id == req.active_id) {
            foreach (var e in info.colle_active_info.exchange_info) {
                if (e.id == req.reward_id) {
                    if (e.rest_exchange_num > 0) {
                        e.rest_exchange_num--;
                        res.RetCode = 0;
                    }
                    res.rest_exchange_num = e.rest_exchange_num;
                    res.total_exchange_num = e.total_exchange_num;
                }
            }
        }
        return res;
    }
}
