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

    static Transform Object(string name, Vector3 position, Transform parent = null) {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go.transform;
    }

    [Fact]
    public void EnemyBarFollowsTheHeadAndScales() {
        Cameras();
        var player = Object("enemy", new Vector3(0, 0, 10));
        Object("Head", new Vector3(0, 2, 10), player);
        var bar = Object("enemy_hp", Vector3.zero);
        var level = Object("label_enemylevel", Vector3.zero, bar).gameObject.AddComponent<UILabel>();
        var name = Object("label_enemyname", Vector3.zero, bar).gameObject.AddComponent<UILabel>();
        var slider = bar.gameObject.AddComponent<UISlider>();
        var hp = bar.gameObject.AddComponent<enemy_hp>();
        hp.player = player;
        hp.hp = bar;
        EngineHost.Step();
        Assert.Equal(("Lv??", "enemy??", 1f), (level.text, name.text, slider.value));
        Assert.Equal(0, bar.position.x, 3);
        Assert.True(bar.position.y > 0);
        Assert.Equal(Vector3.one, bar.localScale);

        EngineHost.PressKey(KeyCode.W);
        EngineHost.Step();
        EngineHost.ReleaseKey(KeyCode.W);
        EngineHost.Step();
        Assert.Equal(11, player.position.z, 3);
        Assert.Equal(Vector3.Distance(new Vector3(0, 2, 10), Vector3.zero) / Vector3.Distance(new Vector3(0, 2, 11), Vector3.zero), bar.localScale.x, 3);
        EngineHost.PressKey(KeyCode.S);
        EngineHost.Run(2);
        Assert.Equal(9, player.position.z, 3);
    }

    [Fact]
    public void TaskSignFollowsItsObject() {
        Cameras();
        var target = Object("task", new Vector3(3, 0, 10));
        var sign = Object("UI_tasksign", Vector3.zero);
        var task = new GameObject("task_sign").AddComponent<task_sign>();
        task.taskobject = target;
        task.UI_tasksign = sign;
        EngineHost.Step();
        Assert.True(sign.position.x > 0);
        target.position = new Vector3(0, 0, 5);
        EngineHost.Step();
        Assert.Equal(0, sign.position.x, 3);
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
        Assert.Single(moves);
        Assert.Equal(1f, moves[0].x, 3);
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
        EngineHost.Step(0.5f);
        Assert.Equal(new Vector3(2.5f, 0, 0), mover.transform.position);
        Assert.True(mover.transform.forward == Vector3.right);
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
        fade.enabled = false;
        var phone = go.AddComponent<interphone>();
        EngineHost.Step(0.25f);
        Assert.True(fade.enabled);
        Assert.Equal(0.25f, go.GetComponent<UISprite>().alpha, 3);
        phone.OnFadeOut();
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void GuideBackgroundClicksOnPress() {
        var go = new GameObject("guide_bg");
        go.AddComponent<GuideBgTigger>();
        var clicks = 0;
        UIEventListener.Get(go).onClick = g => clicks++;
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
        Assert.Equal(1, clicks);
    }
}
