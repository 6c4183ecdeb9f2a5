/*
 * Sets up a game run by hand: it points PlayerPrefs at a new temporary file, resets the engine
 * host, fills the game server with one running event and a notice, then plays the hall and a
 * battle. The server data is filled before the hall scene is made, and each scene runs some frames
 * before its labels and agent state are printed. Battle wires the hero into the level, the player
 * and the weapon component before the level and the battle start, and then fires two shots by
 * hand.
 */
using System;
using System.IO;
using tf;
using UnityEngine;

// Plays Unity's part: starts the stand-in engine, creates what the game's scenes hold, runs frames
// and prints what the scripts show.
public static class Program {
    /// <summary>
    /// Current Unix time in whole seconds, as uint to match the event timestamps it is used for.
    /// </summary>
    static uint Now => (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static void Main() {
        // A GUID in the name gives each run a prefs file that no earlier run wrote.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "example-prefs-" + Guid.NewGuid() + ".txt");
        // Runs before any GameObject of this run is made.
        EngineHost.Reset();
        ServerData();
        Hall();
        Battle();
    }

    // What the game server stand-in holds: one running points-exchange event and a notice.
    static void ServerData() {
        // The server messages carry event types as plain ints.
        var christmas = (int)EnmActiveType.EnmActiveTypeChristmas;
        GameServer.Notice = new NoticeInfo { content = "Double points all week!" };
        // The event starts 3600 seconds before now and ends 86400 seconds (one day) after, so now
        // lies inside its window.
        GameServer.Center.active_info_list.Add(new CSGetActiveCenterRes.ActiveInfo {
            id = 7, type = christmas, name = "Christmas exchange", rule = "Kill enemies for points.", start_timestamp = Now - 3600, end_timestamp = Now + 86400 });
        // Id 7 in both parts matches the event entry above.
        var info = new CSGetActiveInfoRes { active_type = christmas,
            timed_challenge_info = new TimedChallengeActiveInfo { active_id = 7 }, colle_active_info = new CollectActiveInfo { active_id = 7 } };
        // One task: kill 10 enemies to get 50 of item 2101.
        info.timed_challenge_info.timed_challenge_reward_list.Add(new TimedChallengeRewardInfo { challenge_id = 1,
            challenge_type = (int)SorceExchangeMag.TaskType.Kill, number = 10, challenge_desc = "Kill 10 enemies", goods_type = (int)GoodsFactory.Types.TFire_Item, goods_id = 2101, goods_num = 50 });
        // One offer that can be taken 5 times, all 5 still left.
        info.colle_active_info.exchange_info.Add(new CollectActiveInfo.ExchangeInfo { id = 0, total_exchange_num = 5, rest_exchange_num = 5 });
        // The offer costs 30 of item 2101 and gives 2 of item 1001, so the 50 earned by the task
        // pay for one exchange and leave 20.
        info.colle_active_info.exchange_info[0].cost_element_list.Add(new GoodsInfo { goods_type = (int)GoodsFactory.Types.TFire_Item, goods_id = 2101, goods_num = 30 });
        info.colle_active_info.exchange_info[0].goods_list.Add(new GoodsInfo { goods_type = (int)GoodsFactory.Types.TFire_Item, goods_id = 1001, goods_num = 2 });
        GameServer.SetActive(info);
    }

    static void Hall() {
        Console.WriteLine("== Hall");
        new GameObject("Hall").AddComponent<HallStart>();
        // Two frames let the hall's scripts start before the notice window is looked up.
        EngineHost.Run(2);
        PrintLabels(UIManager.Instance.GetComponentInChildren<UIGameNotice>().gameObject);
        foreach (var active in OperateCenter.Instance.GetDuringActives())
            Console.WriteLine("running event: " + active.name);
        SorceExchangeMag.Ins.ShowUi();
        // More frames run before the exchange window is looked up.
        EngineHost.Run(2);
        var window = UIManager.Instance.GetComponentInChildren<UISorceExchangeInfo>();
        PrintLabels(window.gameObject);
        // Sends OnClick as a button click would, then prints the points panel it opens.
        window.m_bIntegral.gameObject.SendMessage("OnClick");
        PrintLabels(window.m_integralInfo);
    }

    static void Battle() {
        Console.WriteLine("== Battle");
        // The battle scene: the main camera rig with the level system, the UI camera, the hero and the
        // projectile manager.
        var world = new GameObject("Battle", typeof(Camera), typeof(GameCamera), typeof(GameZone), typeof(LevelSys), typeof(Player), typeof(Timer), typeof(CombatEffectsManager));
        // The MainCamera tag is what Unity's Camera.main looks for.
        world.tag = "MainCamera";
        world.transform.position = new Vector3(0, 3, -6);
        new GameObject("UI Camera", typeof(Camera), typeof(UICamera));
        // GetComponent<Agent> finds the AgentHuman, which is an Agent.
        var hero = new GameObject("hero", typeof(AgentHuman), typeof(ComponentWeapons), typeof(ComponentSensors)).GetComponent<Agent>();
        hero.Team = TeamType.Good;
        hero.WeaponComponent.hand = new GameObject("hand").transform;
        hero.BlackBoard.ModelData = new RoleAttr { PAttr = new PlayerAttr { heroName = "Hero" } };
        // The blackboard and the current weapon share the first equipped gun.
        hero.BlackBoard.GunData = hero.WeaponComponent.CurrentWeapon.WeaponData = GunMgr.Instance.GetEquipWeaponByIndex(0);
        var level = world.GetComponent<LevelSys>();
        // One hero is the level's hero, its current owner and the player's owner; Agent.IsOwner
        // compares the agent with Player.LocalInstance.Owner.
        level.Hero = level.CurOwner = world.GetComponent<Player>().Owner = hero;
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/ProjectileManager"));

        // The level must know its hero before StartBattle, whose callback reads
        // LevelSys.Instance.GetHero().
        level.StartLevel(1001);
        BattleMgr.Ins.StartBattle();
        EngineHost.Run(3);
        foreach (var enemy in GameZone.Instance.Enemies)
            Console.WriteLine(enemy.name + " at " + enemy.Position + " sees " + (enemy.BlackBoard.VisibleTarget ? enemy.BlackBoard.VisibleTarget.name : "nobody")
                + ", SeeEnemy " + enemy.WorldState.GetProperty(PropertyKey.SeeEnemy).GetBool() + ", health " + enemy.BlackBoard.Health);
        PrintLabels(BattleMgr.Ins.uiBattle.PlayerStatus.gameObject);
        PrintLabels(BattleMgr.Ins.uiBattle.Weapon_Selection.gameObject);
        PrintLabels(BattleMgr.Ins.uiBattle.transform.Find("NormalEffect/direct").gameObject);

        // The player holds the trigger: a laser at the first enemy, then, closer, a flame at the second.
        Shoot(hero, ProjectileType.Laser, GameZone.Instance.Enemies[0]);
        // Moves the hero to a new spot before the second shot.
        hero.transform.position = new Vector3(-3, 0, 9);
        Shoot(hero, ProjectileType.Flame, GameZone.Instance.Enemies[1]);
    }

    /// <summary>
    /// Spawns one projectile from a unit above the hero toward a unit above the enemy, holds the
    /// trigger for one step, releases it for another, then prints the enemy's health.
    /// </summary>
    static void Shoot(Agent hero, ProjectileType type, Agent enemy) {
        var muzzle = hero.Position + Vector3.up;
        var settings = new Projectile.InitSettings { agent = hero, gunData = hero.BlackBoard.GunData, ignoreTransform = hero.transform };
        hero.BlackBoard.Desires.WeaponTriggerOn = true;
        // Normalized, so only the direction is passed and not the distance.
        ProjectileManager.Instance.SpawnProjectile(type, muzzle, (enemy.Position + Vector3.up - muzzle).normalized, settings);
        EngineHost.Step();
        hero.BlackBoard.Desires.WeaponTriggerOn = false;
        EngineHost.Step();
        Console.WriteLine(type + " shot: " + enemy.name + " health " + enemy.BlackBoard.Health);
    }

    // Every label that shows, by its path in the window.
    static void PrintLabels(GameObject root) {
        // Each label's path is built upward through its parents up to and including root. Example:
        // a label Title under Hall/Panel with root Hall prints as Hall/Panel/Title.
        foreach (var label in root.GetComponentsInChildren<UILabel>()) {
            var path = label.name;
            for (var t = label.transform.parent; t != null && t != root.transform.parent; t = t.parent)
                path = t.name + "/" + path;
            Console.WriteLine(path + ": " + label.text);
        }
    }
}
