using System.Collections.Generic;
using Net.HttpHelper;
using tf;

/// <summary>
/// Opens events: asks the server for an event's details and shows them with the mode registered for its type.
/// </summary>
public class UIActiveMgr {
    private static UIActiveMgr instance;
    public static UIActiveMgr Instance {
        get { return instance ?? (instance = new UIActiveMgr()); }
    }

    private readonly Dictionary<EnmActiveType, IActiveMode> m_modes = new Dictionary<EnmActiveType, IActiveMode>();

    private UIActiveMgr() {
        Register(EnmActiveType.EnmActiveTypeChristmas, new ActiveSorceExchangeMode());
    }

    public void Register(EnmActiveType type, IActiveMode mode) {
        m_modes[type] = mode;
    }

    public void GetActiveDetail(EnmActiveType type) {
        HH.SendMsg(CSCmdType.CS_GET_ACTIVE_INFO_REQ, new CSGetActiveInfoReq { active_type = (int)type }, msg => {
            CSGetActiveInfoRes res = msg.Body<CSGetActiveInfoRes>();
            IActiveMode mode;
            if (res != null && m_modes.TryGetValue(type, out mode)) {
                mode.Show(res);
            }
        });
    }

    // Tells the server which physical prize the player won, so it can be sent out.
    public void UploadPhone(EnmActiveType type, string content) {
        HH.SendMsg(CSCmdType.CS_UPLOAD_PHONE_REQ, new CSUploadPhoneReq { active_type = (int)type, content = content }, null);
    }
}

/// <summary>
/// The window side of one event type, shown with the event's details from the server.
/// </summary>
public interface IActiveMode {
    void Show(CSGetActiveInfoRes activeData);
}
