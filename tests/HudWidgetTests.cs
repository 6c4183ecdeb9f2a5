/*
 * Tests NGUI HUD widgets by building small scenes, attaching one widget, stepping frames through
 * EngineHost and checking positions, scales, label text and callbacks. Most tests create a main
 * camera and a UI camera with Cameras before adding their widget, then move keys, touches or
 * targets between steps. The last two tests go through BattleScene instead. BattleScene builds a
 * battle world with a hero, starts BattleMgr, and lets the test reach UI children by slash path
 * and send them NGUI messages.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HudWidgetTests : GameTest {
    // The scene's cameras: the main camera at the origin looking along z, and NGUI's UI camera.
    static void Cameras() {
        var main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        var ui = new GameObject("UI Camera");
        ui.AddComponent<Camera>();
        ui.AddComponent<UICamera>();
    }

    /// <summary>
    /// SetParent with false does not keep the world position, so the world position is set
    /// afterwards. The given position is therefore in world space even when a parent is passed.
    /// </summary>
    static Transform Place(string name, Vector3 position, Transform parent = null) {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go.transform;
    }

    [Fact]
    public void EnemyBarFollowsTheHeadAndScales() {
        Cameras();
        var player = Place("enemy", new Vector3(0, 0, 10));
        // The enemy's child named "Head" sits 2 units above it, straight ahead of the main camera
        // at the origin. So a bar that follows it should end up at screen x 0 and above the
        // centre, which is what the first assertions check.
        Place("Head", new Vector3(0, 2, 10), player);
        var bar = Place("enemy_hp", Vector3.zero);
        var level = Place("label_enemylevel", Vector3.zero, bar).gameObject.AddComponent<UILabel>();
        var name = Place("label_enemyname", Vector3.zero, bar).gameObject.AddComponent<UILabel>();
        var slider = bar.gameObject.AddComponent<UISlider>();
        var hp = bar.gameObject.AddComponent<enemy_hp>();
        hp.player = player;
        hp.hp = bar;
        EngineHost.Step();
        // With no data given yet, both labels show their placeholder text and the slider is full.
        Assert.Equal(("Lv??", "enemy??", 1f), (level.text, name.text, slider.value));
        Assert.Equal(0, bar.position.x, 3);
        Assert.True(bar.position.y > 0);
        Assert.Equal(Vector3.one, bar.localScale);

        // W is held for one frame and then released, which moves the enemy from z 10 to z 11, as
        // asserted below.
        EngineHost.PressKey(KeyCode.W);
        EngineHost.Step();
        EngineHost.ReleaseKey(KeyCode.W);
        EngineHost.Step();
        Assert.Equal(11, player.position.z, 3);
        // The expected scale is the head's starting distance from the camera divided by its
        // current distance: sqrt(4 + 100) / sqrt(4 + 121), about 10.198 / 11.180, or about 0.912.
        // The bar shrinks as the head moves away.
        Assert.Equal(Vector3.Distance(new Vector3(0, 2, 10), Vector3.zero) / Vector3.Distance(new Vector3(0, 2, 11), Vector3.zero), bar.localScale.x, 3);
        // S is pressed and never released. Two frames take the enemy from z 11 to z 9, again one
        // unit per frame.
        EngineHost.PressKey(KeyCode.S);
        EngineHost.Run(2);
        Assert.Equal(9, player.position.z, 3);
    }

    [Fact]
    public void TaskSignFollowsItsObject() {
        Cameras();
        var target = Place("task", new Vector3(3, 0, 10));
        var sign = Place("UI_tasksign", Vector3.zero);
        var task = new GameObject("task_sign").AddComponent<task_sign>();
        task.taskobject = target;
        task.UI_tasksign = sign;
        UICamera.currentCamera = null;                              // no touch handled yet
        EngineHost.Step();
        // A target at x 3 puts the sign to the right of the screen centre.
        Assert.True(sign.position.x > 0);
        target.position = new Vector3(0, 0, 5);
        EngineHost.Step();
        Assert.Equal(0, sign.position.x, 3);
        // The reference is the target's first distance, not its current one: sqrt(9 + 100) / 5 is
        // about 2.088. So the sign grows as its object comes closer than where it started.
        Assert.Equal(Vector3.Distance(new Vector3(3, 0, 10), Vector3.zero) / 5, sign.localScale.x, 3);
    }

    [Fact]
    public void CrossScreenReportsDragMoves() {
        Cameras();
        var area = new GameObject("cross_screen");
        var cross = area.AddComponent<cross_screen>();
        var moves = new System.Collections.Generic.List<Vector2>();
        cross.DeltaCall = (go, delta) => moves.Add(delta);
        var touch = new UICamera.MouseOrTouch { pos = new Vector2(640, 360) };
        UICamera.currentTouch = touch;
        area.SendMessage("OnPress", true);
        touch.dragged = area;
        touch.pos = new Vector2(712, 360);
        EngineHost.Step();
        touch.pos = new Vector2(712.5f, 360);
        EngineHost.Step();
        // Over the two frames, a 72 pixel move and then a 0.5 pixel move, exactly one delta is
        // reported, and its x is 1.
        Assert.Single(moves);
        Assert.Equal(1f, moves[0].x, 3);
        // After release, even a large move reports nothing, so moves are only reported while the
        // area is pressed.
        area.SendMessage("OnPress", false);
        touch.pos = new Vector2(800, 360);
        EngineHost.Step();
        Assert.Single(moves);
    }

    [Fact]
    public void MoveStickMovesTheObject() {
        Cameras();
        var stick = new GameObject("move_joystick").AddComponent<joystick>();
        stick.JoystickName = "move_joystick";
        var mover = new GameObject("hero").AddComponent<joy_move>();
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(840, 360) };
        stick.gameObject.SendMessage("OnPress", true);
        // Half a second of holding the touch to the right moves the hero 2.5 units along +x, which
        // is 5 units per second. It also turns the hero to face right.
        EngineHost.Step(0.5f);
        Assert.Equal(new Vector3(2.5f, 0, 0), mover.transform.position);
        Assert.True(mover.transform.forward == Vector3.right);
        // Once the hero is deactivated, a further half second leaves it where it was.
        mover.gameObject.SetActive(false);
        EngineHost.Step(0.5f);
        Assert.Equal(new Vector3(2.5f, 0, 0), mover.transform.position);
    }

    [Fact]
    public void InterphoneFadesInAndHides() {
        var go = new GameObject("interphone");
        go.AddComponent<UISprite>();
        var fade = go.AddComponent<TweenAlpha>();
        fade.from = 0;
        fade.to = 1;
        // The tween starts disabled. The interphone turns it on, and after 0.25 s the sprite's
        // alpha is 0.25.
        fade.enabled = false;
        var phone = go.AddComponent<interphone>();
        EngineHost.Step(0.25f);
        Assert.True(fade.enabled);
        Assert.Equal(0.25f, go.GetComponent<UISprite>().alpha, 3);
        // OnFadeOut deactivates the object itself, not just the sprite.
        phone.OnFadeOut();
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void GuideBackgroundClicksOnPress() {
        var go = new GameObject("guide_bg");
        go.AddComponent<GuideBgTigger>();
        var clicks = 0;
        UIEventListener.Get(go).onClick = g => clicks++;
        // A press followed by a release fires the listener's onClick exactly once.
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void PlayerStatusShowsHealthWarnsAndTurnsTheHitEffect() {
        // Level has to run before Start, because Start only starts BattleMgr and reads back its
        // uiBattle.
        var hero = BattleScene.Level(LevelType.Level_Normal_Type).GetHero();
        var ui = BattleScene.Start();
        var hp = BattleScene.Find<UILabel>(ui, "player_status/slider_HP/label_HP");
        var warning = BattleScene.Obj(ui, "player_status/hpwarrning");
        var hit = ui.PlayerStatus.hitEffect;
        // At the start, the status shows the hero name from the blackboard, 100 health, a full
        // slider and no warning.
        Assert.Equal(("Hero", "100", 1f, false), (BattleScene.Text(ui, "player_status/label_playername"), hp.text, ui.PlayerStatus.GetComponentInChildren<UISlider>().value, warning.activeSelf));
        hero.BlackBoard.Health = 20;
        var attacker = new GameObject("enemy", typeof(AgentHuman)).GetComponent<Agent>();
        // The attacker is placed along +x from the hero. Below, this turns the hit effect to 270
        // degrees about z.
        attacker.transform.position = new Vector3(10, 0, 0);
        // Alpha is cleared first so that the assertion of 1 shows the damage message set it.
        hit.GetComponent<UISprite>().alpha = 0;
        Messenger.Broadcast("MSG_PLAYER_DAMAGE", hero, new AgentActionInjury { Attacker = attacker });
        Assert.Equal(("20", true, true, 1f), (hp.text, warning.activeSelf, hit.activeSelf, hit.GetComponent<UISprite>().alpha));
        Assert.Equal(270, hit.transform.eulerAngles.z, 2);
        EngineHost.RunSeconds(1.5f);
        // Over 1.5 seconds at 20 health, the heartbeat clip plays twice. The count starts from
        // zero because Level clears playedClips.
        Assert.Equal(2, SoundMgr.Instance.playedClips.FindAll(c => c == "fight_heart").Count);

        Messenger.Broadcast("MSG_PLAYER_DEATH", hero, new AgentActionDeath());
        // Death shows "0" and hides the warning, whatever the blackboard health holds.
        Assert.Equal(("0", false), (hp.text, warning.activeSelf));
        hero.BlackBoard.Health = 50.7f;
        Messenger.Broadcast("MSG_BATTLEITEM_USE", hero);
        // A health of 50.7 shows as "50", so the label truncates rather than rounds.
        Assert.Equal("50", hp.text);
        UnityEngine.Object.Destroy(ui.gameObject);
        EngineHost.Step();
        Messenger.Broadcast("MSG_BATTLEITEM_USE", hero);
        // Once the UI has been destroyed, the broadcast no longer changes the label, which keeps
        // "50".
        Assert.Equal("50", hp.text);
    }

    [Fact]
    public void WeaponSelectShowsThePackAndChangesGuns() {
        var hero = BattleScene.Level(LevelType.Level_Normal_Type).GetHero();
        var guns = LocalStorageMgr.Instance.GetLocalData<StorageGunModel>(GoodsFactory.Types.TFire_Gun);
        // The arguments are backpack 0, slot 1, gun 1401. The gun in slot 1 is what the spare gun
        // icon shows.
        guns.SetBackpack(0, 1, 1401);
        var ui = BattleScene.Start();
        var weapon = ui.Weapon_Selection;
        Assert.False(ui.m_switchBag.activeSelf);
        var bullets = BattleScene.Find<UILabel>(ui, "weapon/weaponBG/lbl_bullet");
        var spare = BattleScene.Find<UIBattleSelectGun>(ui, "weapon/container/gun");
        // The string is built from the gun name label, the weapon texture, the bullet text, and
        // the spare icon's texture, or "-" when the spare slot is hidden.
        System.Func<string> shown = () => weapon.lblGunName.text + " " + BattleScene.Find<UITexture>(ui, "weapon/weaponBG/weaponSprite").mainTexture.name
            + " " + bullets.text + " " + (spare.gameObject.activeSelf ? spare.icon.mainTexture.name : "-");
        Assert.Equal("步枪 weapon_1101 30/30 weapon_1401", shown());
        int changes = GuideRecordMgr.Instance.changeGunTimes;
        // While the current weapon is busy, the change button leaves everything as it was.
        hero.WeaponComponent.CurrentWeapon.Busy = true;
        EngineHost.Step();
        BattleScene.Click(ui, "inputpanel/btn_change");
        Assert.Equal("步枪 weapon_1101 30/30 weapon_1401", shown());
        hero.WeaponComponent.CurrentWeapon.Busy = false;
        EngineHost.Step();
        BattleScene.Click(ui, "inputpanel/btn_change");
        // A change swaps the current gun and the spare gun and adds exactly one to the guide
        // counter.
        Assert.Equal(("狙击枪 weapon_1401 5/5 weapon_1101", changes + 1), (shown(), GuideRecordMgr.Instance.changeGunTimes));
        // The change is logged as a mobile command, and the blackboard and the weapon component
        // both end up holding 1401.
        Assert.Equal(("OnChangeWeapon 1401", 1401, 1401), (PlayerControlsMobile.Commands.Last(), hero.BlackBoard.GunData.WeaponID, hero.WeaponComponent.GetCurrentWeapon().WeaponData.WeaponID));
        BattleScene.Click(ui, "inputpanel/btn_change");
        // A second click swaps back to 1101.
        Assert.Equal(("步枪 weapon_1101 30/30 weapon_1401", 1101), (shown(), hero.BlackBoard.GunData.WeaponID));

        weapon.RefershRealTimeGunData(GunMgr.Instance.GetGunById(9901));
        // Gun 9901 hides the bullet label altogether.
        Assert.Equal(("机枪塔", false), (weapon.lblGunName.text, bullets.gameObject.activeSelf));
        var uzi = GunMgr.Instance.GetGunById(1201);
        uzi.AmmoInClip = uzi.MaxAmmoInClip = 50;
        weapon.RefershRealTimeGunData(uzi);
        // A clip of 50 is shown with an NGUI yellow colour tag in front. The spare shown is still
        // 1101.
        Assert.Equal("冲锋枪 weapon_1201 [FFFF00]50/50 weapon_1101", shown());
        guns.SetUseBackpack(1);
        weapon.UpWeaponBag();
        // Backpack 1 holds only its default 1101 in slot 0 and has no gun in slot 1, so the spare
        // icon is hidden.
        Assert.Equal("步枪 weapon_1101 30/30 -", shown());
        weapon.RefershRealTimeGunData(GunMgr.Instance.GetGunById(1401));
        // Showing 1401 while backpack 1 is in use gives 1101 as the spare.
        Assert.Equal("狙击枪 weapon_1401 5/5 weapon_1101", shown());
    }
}

/// <summary>The battle as the level sets it up: level, zone, player and timer with the main camera at the origin
/// looking along z, the UI camera, and the hero holding gun 1101.</summary>
static class BattleScene {
    /// <summary>
    /// Builds one object tagged MainCamera that carries the camera, zone, level, player and timer.
    /// Also creates a UI camera and a human hero on the good team holding gun 1101. It clears the
    /// command and sound logs so that counts start at zero, and turns on auto fire.
    /// </summary>
    public static LevelSys Level(LevelType type) {
        DataStatistics.Instance.Init();
        var world = new GameObject("Battle", typeof(Camera), typeof(GameCamera), typeof(GameZone), typeof(LevelSys), typeof(Player), typeof(Timer));
        world.tag = "MainCamera";
        new GameObject("UI Camera", typeof(Camera), typeof(UICamera));
        var hero = new GameObject("hero", typeof(AgentHuman), typeof(ComponentWeapons)).GetComponent<Agent>();
        hero.Team = TeamType.Good;
        new GameObject("body_gebo", typeof(SkinnedMeshRenderer)).transform.SetParent(hero.transform, false);
        hero.WeaponComponent.hand = new GameObject("hand").transform;
        hero.BlackBoard.ModelData = new RoleAttr { PAttr = new PlayerAttr { heroName = "Hero" } };
        hero.BlackBoard.GunData = hero.WeaponComponent.CurrentWeapon.WeaponData = GunMgr.Instance.GetGunById(1101);
        var level = world.GetComponent<LevelSys>();
        level.LevelType = type;
        level.CurLevelID = 1001;
        // One hero object is set as the level's Hero and CurOwner and as the player's Owner.
        level.Hero = level.CurOwner = world.GetComponent<Player>().Owner = hero;
        PlayerControlsMobile.Commands.Clear();
        SoundMgr.Instance.playedClips.Clear();
        CVar.GetSafeCvar("EnableAutoFire", true).Boolean = true;
        return level;
    }

    public static UIBattle Start() {
        BattleMgr.Ins.StartBattle();
        // Two frames run after StartBattle before uiBattle is read.
        EngineHost.Run(2);
        return BattleMgr.Ins.uiBattle;
    }

    /// <summary>
    /// Transform.Find returns null for a path that does not exist, so a wrong path fails here with
    /// a null reference.
    /// </summary>
    public static GameObject Obj(Component ui, string path) => ui.transform.Find(path).gameObject;
    public static T Find<T>(Component ui, string path) => Obj(ui, path).GetComponent<T>();
    public static string Text(Component ui, string path) => Find<UILabel>(ui, path).text;
    /// <summary>
    /// Sends the same OnClick message that NGUI sends on a tap.
    /// </summary>
    public static void Click(Component ui, string path) => Obj(ui, path).SendMessage("OnClick");
}
