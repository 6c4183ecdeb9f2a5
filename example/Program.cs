using System;
using System.IO;
using tf;
using UnityEngine;

// Plays Unity's part: starts the stand-in engine, creates what the game's scenes hold, runs frames
// and prints what the scripts show.
public static class Program {
    static uint Now => (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static void Main() {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "example-prefs-" + Guid.NewGuid() + ".txt");
        EngineHost.Reset();
        ServerData();
        Hall();
    }

    // What the game server stand-in holds: one running points-exchange event and a notice.
    static void ServerData() {
        var christmas = (int)EnmActiveType.EnmActiveTypeChristmas;
        GameServer.Notice = new NoticeInfo { content = "Double points all week!" };
        GameServer.Center.active_info_list.Add(new CSGetActiveCenterRes.ActiveInfo {
            id = 7, type = christmas, name = "Christmas exchange", rule = "Kill enemies for points.", start_timestamp = Now - 3600, end_timestamp = Now + 86400 });
        var info = new CSGetActiveInfoRes { active_type = christmas,
            timed_challenge_info = new TimedChallengeActiveInfo { active_id = 7 }, colle_active_info = new CollectActiveInfo { active_id = 7 } };
        info.timed_challenge_info.timed_challenge_reward_list.Add(new TimedChallengeRewardInfo { challenge_id = 1,
            challenge_type = (int)SorceExchangeMag.TaskType.Kill, number = 10, challenge_desc = "Kill 10 enemies", goods_type = 1, goods_id = 2101, goods_num = 50 });
        info.colle_active_info.exchange_info.Add(new CollectActiveInfo.ExchangeInfo { id = 0, total_exchange_num = 5, rest_exchange_num = 5 });
        info.colle_active_info.exchange_info[0].cost_element_list.Add(new GoodsInfo { goods_type = 1, goods_id = 2101, goods_num = 30 });
        info.colle_active_info.exchange_info[0].goods_list.Add(new GoodsInfo { goods_type = 1, goods_id = 1001, goods_num = 2 });
        GameServer.SetActive(info);
    }

    static void Hall() {
        Console.WriteLine("== Hall");
        new GameObject("Hall").AddComponent<HallStart>();
        EngineHost.Run(2);
        PrintLabels(UIManager.Instance.GetComponentInChildren<UIGameNotice>().gameObject);
        foreach (var active in OperateCenter.Instance.GetDuringActives())
            Console.WriteLine("running event: " + active.name);
        SorceExchangeMag.Ins.ShowUi();
        EngineHost.Run(2);
        var window = UIManager.Instance.GetComponentInChildren<UISorceExchangeInfo>();
        PrintLabels(window.gameObject);
        window.m_bIntegral.gameObject.SendMessage("OnClick");
        PrintLabels(window.m_integralInfo);
    }

    // Every label that shows, by its path in the window.
    static void PrintLabels(GameObject root) {
        foreach (var label in root.GetComponentsInChildren<UILabel>()) {
            var path = label.name;
            for (var t = label.transform.parent; t != null && t != root.transform.parent; t = t.parent)
                path = t.name + "/" + path;
            Console.WriteLine(path + ": " + label.text);
        }
    }
}
