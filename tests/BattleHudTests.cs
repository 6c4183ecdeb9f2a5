/*
 * Checks the battle HUD against the hero of a level: labels and buttons it builds on Start, its
 * answers to Messenger broadcasts, and the commands and settings its buttons change. Level, Start,
 * Text, Obj, Find and Click come from BattleScene through the static using; each test first makes
 * a level of some type, then takes the HUD from Start and reads its objects by slash paths. Most
 * tests then step or run the engine so that per-frame updates happen before the assertion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleScene;

public class BattleHudTests : GameTest {
    /// <summary>
    /// Makes a Bad-team AgentHuman whose model data carries the given id and boss value with hp
    /// 200. The tests use that hp to read health bars, for example Health 50 shows as 0.25.
    /// </summary>
    static Agent Enemy(Vector3 position, int id = 0, int boss = 0) {
        var enemy = new GameObject("enemy", typeof(AgentHuman)).GetComponent<Agent>();
        enemy.Team = TeamType.Bad;
        enemy.transform.position = position;
        enemy.BlackBoard.ModelData = new RoleAttr { EAttr = new EnemyAttr { id = id, boss = boss, name = "Boss", hp = 200 } };
        return enemy;
    }

    [Fact]
    public void HudLoadsForTheHeroAndItsButtonsReachTheirHandlers() {
        var level = Level(LevelType.Level_Normal_Type);
        // Grenades off is expected to hide the bomb button even though its label still counts
        // items.
        level.Grenades = false;
        var guns = LocalStorageMgr.Instance.GetLocalData<StorageGunModel>(GoodsFactory.Types.TFire_Gun);
        // A gun with id 1201 goes into the backpack, which the SwitchBag click below selects.
        guns.SetAddisArchive();
        guns.SetBackpack(1, 0, 1201);
        // Three of item 1001 appear on the props2 button; the later four of item 1002 appear on
        // the bomb button only after MSG_DATA_UPDATE.
        ItemMgr.Instance.AddItem(1001, 3);
        var drives = new List<bool>();
        System.Action<bool> onDrive = drives.Add;
        // The listener records the enter and exit buttons as true and then false on
        // MSG_DRIVE_VEHICLER; it is removed afterwards so later broadcasts do not reach this list.
        Messenger.AddListener("MSG_DRIVE_VEHICLER", onDrive);
        var ui = Start();
        Assert.Same(level.GetHero().BlackBoard, ui.m_BlackBoard);
        Assert.Equal(("Hero", "步枪", "3", "0"), (Text(ui, "player_status/label_playername"), ui.Weapon_Selection.lblGunName.text, Text(ui, "inputpanel/btn_props2/Label"), Text(ui, "inputpanel/btn_bomb/Label")));
        Assert.Equal((false, true, true, false, true), (ui.btnBomb.activeSelf, ui.btnCure.activeSelf, ui.m_switchBag.activeSelf, ui.m_bag1.activeSelf, ui.m_bag2.activeSelf));
        ItemMgr.Instance.AddItem(1002, 4);
        Messenger.Broadcast("MSG_DATA_UPDATE");
        Assert.Equal("4", Text(ui, "inputpanel/btn_bomb/Label"));

        foreach (var button in new[] { "reload", "jump", "props2", "bomb", "enter", "exit" })
            Click(ui, "inputpanel/btn_" + button);
        // Skip(1) leaves out the first command already recorded before the clicks; enter and exit
        // add no command there.
        Assert.Equal(new[] { "OnReload", "Jump", "UseItem btn_props2", "UseItem btn_bomb" }, PlayerControlsMobile.Commands.Skip(1));
        Assert.Equal((true, false, true), (drives[0], drives[1], SoundMgr.Instance.playedClips.Contains("Click")));
        Messenger.RemoveListener("MSG_DRIVE_VEHICLER", onDrive);
        Click(ui, "btn_setting");
        Assert.True(UISettingMgr.Instance.isLoaded);

        Click(ui, "inputpanel/SwitchBag/1");
        Assert.Equal(("冲锋枪", true, false, "OnChangeWeapon 1201"), (ui.Weapon_Selection.lblGunName.text, ui.m_bag1.activeSelf, ui.m_bag2.activeSelf, PlayerControlsMobile.Commands.Last()));
        Click(ui, "task/anchor/btn_task");
        // One step is needed before the task panel's position of -202 and the arrow's 180 degree
        // turn are checked.
        EngineHost.Step();
        Assert.Equal((-202f, 180f), (ui.taskPanel.transform.localPosition.x, System.MathF.Round(Obj(ui, "task/anchor/btn_task/Sprite").transform.localEulerAngles.z)));

        level.GetHero().BlackBoard.GunData = GunMgr.Instance.GetGunById(1401);
        // Gun 1401 is the scoped gun here: the scope view shows, the normal sight hides and the
        // field of view drops to 15; closing the scope restores 60 and the hand and issues no Fire
        // command.
        ui.SniperUI();
        var camera = GameCamera.Instance.MainCamera;
        Assert.Equal((true, false, 15f), (ui.Sniper.activeSelf, Obj(ui, "muzzle_sight/normal").activeSelf, camera.fieldOfView));
        Click(ui, "NormalEffect/Sniper/btn_close");
        Assert.Equal((false, true, 60f, "kaijing"), (ui.Sniper.activeSelf, level.GetHero().WeaponComponent.hand.gameObject.activeSelf, camera.fieldOfView, ui.m_RockerFireCcsp.spriteName));
        Assert.DoesNotContain("Fire", PlayerControlsMobile.Commands);
    }

    [Theory]
    [InlineData(LevelType.Level_Endless_Type, "task- target- high+ last+ time- wave+ treasure+ prompt- change+")]
    [InlineData(LevelType.Level_Guard_Type, "task+ target+ high- last- time+ wave- treasure- prompt+ change+")]
    [InlineData(LevelType.Level_Boss_type, "task- target- high- last- time+ wave- treasure- prompt- change+")]
    [InlineData(LevelType.Level_Weapon_Master, "task+ target+ high- last- time+ wave- treasure- prompt- change-")]
    public void LevelTypeSetsItsPanels(LevelType type, string panels) {
        var hero = Level(type).GetHero();
        // Both gun fields get 1401 so the Weapon Master case can check the sniper name and the
        // hidden bag switch.
        hero.BlackBoard.TempGunData = hero.BlackBoard.GunData = GunMgr.Instance.GetGunById(1401);
        var ui = Start();
        var paths = new[] { "task/anchor", "LevelTarget", "OtherEffect/highest_score", "OtherEffect/last_score", "sprite_timeBG", "OtherEffect/waveBG", "DefendEffect/treasure", "DefendEffect/prompt1", "inputpanel/btn_change" };
        Assert.Equal(panels, string.Join(" ", panels.Split(' ').Select((p, i) => p.TrimEnd('+', '-') + (Obj(ui, paths[i]).activeSelf ? "+" : "-"))));
        if (type == LevelType.Level_Weapon_Master)
            Assert.Equal(("狙击枪", false), (ui.Weapon_Selection.lblGunName.text, ui.m_switchBag.activeSelf));
    }

    [Fact]
    public void EnemiesGetTheirBarsSightColourAndSkulls() {
        var hero = Level(LevelType.Level_Normal_Type).GetHero();
        var ui = Start();
        var sight = Find<UISprite>(ui, "muzzle_sight/normal");
        // A boss value of -1 marks the dangerous enemy, shown in the normal blood bar with a red
        // sight; a boss value of 1 instead shows the boss bar and a white sight.
        var danger = Enemy(new Vector3(0, 0, 10), boss: -1);
        danger.BlackBoard.Health = 50;
        hero.BlackBoard.DangerousEnemy = danger;
        EngineHost.Step();
        Assert.Equal((true, true, 0.25f, Color.red), (ui.blood.gameObject.activeSelf, Obj(ui, "NormalEffect/frame").activeSelf, Find<UISlider>(ui, "NormalEffect/blood_item/slider").value, sight.color));
        hero.BlackBoard.DangerousEnemy = null;
        BattleMgr.Ins.Boss = Enemy(new Vector3(0, 0, 20), boss: 1);
        BattleMgr.Ins.Boss.BlackBoard.Health = 90;
        EngineHost.Step();
        Assert.Equal((false, true, "x3", Color.white), (ui.blood.gameObject.activeSelf, ui.bossBlood.gameObject.activeSelf, Text(ui, "NormalEffect/blood_item_boss/count"), sight.color));
        BattleMgr.Ins.Boss = null;

        // The reload ends 1.5 seconds from now, so the bar is part-filled after one step and gone
        // after 3.1 seconds, with the sight back.
        hero.BlackBoard.ReloadEndTime = Time.time + 1.5f;
        EngineHost.Step();
        Assert.Equal((true, false, 0.27f), (ui.Reload.gameObject.activeSelf, sight.gameObject.activeSelf, System.MathF.Round(ui.Reload.bar.value * 100) / 100));
        EngineHost.RunSeconds(3.1f);
        Assert.Equal((false, true, false, false), (ui.Reload.gameObject.activeSelf, sight.gameObject.activeSelf, ui.bossBlood.gameObject.activeSelf, PlayerControlsMobile.Commands.Contains("OnReload")));
        // Only after AmmoInClip is set to 8 do the next 3.1 seconds produce an OnReload command.
        hero.BlackBoard.GunData.AmmoInClip = 8;
        EngineHost.RunSeconds(3.1f);
        Assert.Contains("OnReload", PlayerControlsMobile.Commands);

        // Of three enemies at z -4, -30 and 5, the test expects a single skull whose fade starts
        // at 0.6.
        GameZone.Instance.Enemies.AddRange(new[] { Enemy(new Vector3(0, 0, -4)), Enemy(new Vector3(0, 0, -30)), Enemy(new Vector3(0, 0, 5)) });
        EngineHost.Step();
        var skulls = ui.hint.transform.parent.GetComponentsInChildren<TweenAlpha>().Where(t => t.name == "skull(Clone)").ToList();
        Assert.Equal((1, 0.6f), (skulls.Count, System.MathF.Round(skulls[0].from * 100) / 100));
    }

    [Fact]
    public void DangerPanelStaysUntilEveryEnterHasItsExitThenFades() {
        Level(LevelType.Level_Normal_Type);
        var danger = Find<UISprite>(Start(), "NormalEffect/danger");
        // Two enters and one exit leave one enter open, so the panel stays fully shown; the second
        // exit starts the fade, half gone after 0.5 seconds and at zero on the child after 0.6
        // more.
        foreach (var enter in new[] { true, true, false })
            Messenger.Broadcast("MSG_EARLYWARNING_ISENTER", enter, 1);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal((true, 1f), (danger.gameObject.activeSelf, danger.alpha));
        Messenger.Broadcast("MSG_EARLYWARNING_ISENTER", false, 1);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0.5f, danger.alpha, 2);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(0f, danger.transform.GetChild(0).GetComponent<UISprite>().alpha);
        // A new enter brings the alpha straight back to 1.
        Messenger.Broadcast("MSG_EARLYWARNING_ISENTER", true, 2);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(1f, danger.alpha);
    }

    [Fact]
    public void WeaponTypeAndAutoFireSetTheFireButtons() {
        var hero = Level(LevelType.Level_Normal_Type).GetHero();
        var ui = Start();
        // The state string joins the fire sprite, the fire button, the view option and the
        // auto-fire setting. With auto fire on, the fire button starts hidden.
        var autoFire = CVar.GetSafeCvar("EnableAutoFire", true);
        System.Func<string> state = () => ui.m_RockerFireCcsp.spriteName + " " + ui.BtnFire.gameObject.activeSelf + " " + Obj(ui, "view_option").activeSelf + " " + autoFire.Boolean;
        Assert.Equal("kaihuo1_1 False True True", state());
        // Turning auto fire off by message shows the fire button and hides view_option/on, but the
        // expectations below still read the setting as True.
        Messenger.Broadcast("MSG_AUTOFIRE_CONTROL", false);
        Assert.Equal((true, false), (ui.BtnFire.gameObject.activeSelf, Obj(ui, "view_option/on").activeSelf));
        // The sequence moves between the scoped gun 1401, the rifle 1101 and the grenade gun 1901
        // in both directions, so every change of fire button is checked from each side.
        foreach (var (gun, expected) in new[] { (1401, "kaijing True False False"), (1101, "kaihuo1_1 False True True"), (1901, "shoulei True False False"), (1101, "kaihuo1_1 False True True"),
            (1401, "kaijing True False False"), (1901, "shoulei True False False"), (1101, "kaihuo1_1 False True True") }) {
            hero.BlackBoard.GunData = GunMgr.Instance.GetGunById(gun);
            Messenger.Broadcast("MSG_WEAPON_DATA_UPDATE");
            Assert.Equal(expected, state());
        }
        // Clicking the view option switches auto fire off and shows the fire button with the rifle
        // sprite.
        Click(ui, "view_option");
        Assert.Equal("kaihuo1_1 True True False", state());
    }

    [Fact]
    public void NewEnemyCloseUpPausesTheAiUntilTheCardIsClosed() {
        Level(LevelType.Level_Normal_Type);
        var ui = Start();
        // Entry 7 gives the card its texts, and the lens state for id 7 is set before the enemy
        // with that id is born.
        BattleMgr.Ins.BranchDic[7] = new EnemyCloseup { name = "Sniper", enemyDesc = "Shoots from afar" };
        AppearLensMgr.Instance.SetEeneyLensState(7, 0);
        var enemy = Enemy(new Vector3(0, 0, 10), 7);
        Messenger.Broadcast("MSG_ENEMY_BORN", enemy);
        Assert.Equal(("Sniper", "Shoots from afar"), (Text(ui, "NormalEffect/NewBranch/info/info1/content"), Text(ui, "NormalEffect/NewBranch/info/info2/content")));
        var autoFire = CVar.GetSafeCvar("EnableAutoFire", true);
        EngineHost.Step();
        // The card pauses the AI, marks the enemy as reviving, hides the sight and switches auto
        // fire off; clicking it undoes each of these.
        Assert.Equal((true, true, false, false, true), (AISystem.Instance.isPaused, enemy.BlackBoard.bRealiving, ui.Sight.gameObject.activeSelf, autoFire.Boolean, ui.branch.gameObject.activeSelf));
        Click(ui, "NormalEffect/NewBranch");
        Assert.Equal((false, false, true, true), (AISystem.Instance.isPaused, enemy.BlackBoard.bRealiving, ui.Sight.gameObject.activeSelf, autoFire.Boolean));
        // A second enemy with id 7 is expected not to pause the AI again.
        Messenger.Broadcast("MSG_ENEMY_BORN", Enemy(new Vector3(0, 0, 5), 7));
        EngineHost.Step();
        Assert.False(AISystem.Instance.isPaused);
        // Entry 7 is removed so it does not stay in BattleMgr.Ins after this test.
        BattleMgr.Ins.BranchDic.Clear();
    }

    [Fact]
    public void TrapProgressAndVehicleLayout() {
        Level(LevelType.Level_Normal_Type).Grenades = false;
        LocalStorageMgr.Instance.GetLocalData<StorageGunModel>(GoodsFactory.Types.TFire_Gun).SetAddisArchive();
        var ui = Start();
        // Each tuple is event, seconds passed of 4, success and whether the bar should show: Stay
        // shows it, Exit hides it, and a successful Stay hides it.
        var events = new[] { (TrapTrigger.ETrapEvent.Stay, 1f, false, true), (TrapTrigger.ETrapEvent.Exit, 2f, false, false), (TrapTrigger.ETrapEvent.Stay, 2f, false, true), (TrapTrigger.ETrapEvent.Stay, 4f, true, false) };
        foreach (var (trapEvent, pass, success, shown) in events) {
            Messenger.Broadcast("MSG_TRAP_PROGRESS", new TrapTrigger.TrapMSGData { trapEvent = trapEvent, passTime = pass, allTime = 4, isSuccess = success });
            Assert.Equal(shown, ui.loadingBar.gameObject.activeSelf);
        }
        // The bar keeps 0.5, the last shown 2 of 4, after the successful event hides it.
        Assert.Equal(0.5f, ui.loadingBar.bar.value);

        System.Func<string> layout = () => string.Join(",", ui.objInputWidget.GetComponentsInChildren<UIButton>().Select(b => b.name))
            + " " + Obj(ui, "muzzle_sight/tank").activeSelf + Obj(ui, "muzzle_sight/normal").activeSelf + Obj(ui, "weapon/weaponBG/collider").activeSelf;
        // UIfresh(true) is expected to leave only the fire button, show the tank sight instead of
        // the normal one and turn on the weapon collider; UIfresh(false) brings the full button
        // row back.
        ui.UIfresh(true);
        Assert.Equal("btn_fire TrueFalseTrue", layout());
        ui.UIfresh(false);
        Assert.Equal("btn_fire,btn_reload,btn_change,btn_jump,btn_props2,1 FalseTrueFalse", layout());
    }
}
