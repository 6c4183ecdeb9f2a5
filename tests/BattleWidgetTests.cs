using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleWidgetTests : GameTest {
    static GameObject Child(Component parent, string name, bool active = true) {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    [Fact]
    public void RockerRaisesItsClampedAxisWhileHeldAndOnceOnRelease() {
        var ui = new GameObject("UI Camera", typeof(Camera), typeof(UICamera));
        var rocker = new GameObject("RockerMove").AddComponent<Rocker>();
        rocker.transform.position = new Vector3(0, 0, 1);
        rocker.thumb = Child(rocker, "Center").transform;
        var seen = new List<string>();
        var held = "True " + new Vector2(1, 0);
        Rocker.RockerHandler handler = r => seen.Add(r.isPress + " " + r.axis);
        Rocker.RockerEvent += handler;
        try {
            UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(940, 360) };
            rocker.SendMessage("OnPress", true);
            EngineHost.Run(2);
            Assert.Equal(new[] { held, held }, seen);
            Assert.Equal(100, rocker.thumb.localPosition.x, 3);
            rocker.SendMessage("OnPress", false);
            EngineHost.Run(2);
            Assert.Equal(new[] { held, held, "False " + Vector2.zero }, seen);
            Assert.Equal(Vector3.zero, rocker.thumb.localPosition);
        } finally {
            Rocker.RockerEvent -= handler;
        }
    }

    [Fact]
    public void SwitchCallsBackOnlyWhenClicked() {
        var sw = new GameObject("view_option").AddComponent<UIDefSwitch>();
        sw.on = Child(sw, "on");
        sw.off = Child(sw, "off");
        var got = new List<bool>();
        sw.SetState(true, got.Add);
        sw.SetOnOff(false);
        Assert.Empty(got);
        Assert.Equal((false, true), (sw.on.activeSelf, sw.off.activeSelf));
        sw.SendMessage("OnClick");
        Assert.Equal(new[] { true }, got);
        Assert.Equal((true, false), (sw.on.activeSelf, sw.off.activeSelf));
    }

    [Fact]
    public void SightShowsOnlyItsTypeAndStaysHiddenWhenTheTypeChanges() {
        var sight = new GameObject("muzzle_sight").AddComponent<MuzzleSight>();
        sight.sights = new[] { Child(sight, "normal"), Child(sight, "tank", false), Child(sight, "tank2", false) };
        var tank = sight.sights[1].AddComponent<UISprite>();
        sight.Hide();
        sight.SetSightType(MuzzleSight.SightType.VehiclerBigGun);
        Assert.DoesNotContain(sight.sights, s => s.activeSelf);
        sight.SetColor(Color.red);
        Assert.Equal(Color.red, tank.color);
        sight.Show();
        Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(sight.sights, s => s.activeSelf));
    }

    [Fact]
    public void BarsShowTheirShare() {
        var boss = new GameObject("blood_item_boss").AddComponent<BloodBoss>();
        boss.label = Child(boss, "name").AddComponent<UILabel>();
        boss.slider = Child(boss, "slider").AddComponent<UISlider>();
        boss.count = Child(boss, "count").AddComponent<UILabel>();
        boss.SetBossBlood("Boss", 5, 500);
        Assert.Equal(("Boss", "x5", 1f), (boss.label.text, boss.count.text, boss.slider.value));
        boss.Refresh(250);
        Assert.Equal(("x3", 0.5f), (boss.count.text, boss.slider.value));
        boss.Refresh(200);
        Assert.Equal(("x2", 1f), (boss.count.text, boss.slider.value));
        boss.Refresh(0);
        Assert.Equal(("x0", 0f), (boss.count.text, boss.slider.value));

        var reload = new GameObject("reload").AddComponent<UIReload>();
        reload.bar = Child(reload, "bar").AddComponent<UISlider>();
        reload.gameObject.SetActive(false);
        reload.UpdatePro(0.5f, 2f);
        Assert.Equal((true, 0.75f), (reload.gameObject.activeSelf, reload.bar.value));
        reload.Close();
        Assert.False(reload.gameObject.activeSelf);
    }

    [Fact]
    public void PromptPlacesTheStopsAlongTheRoute() {
        var prompt = new GameObject("prompt2").AddComponent<UIPrompt>();
        prompt.line = Child(prompt, "line").AddComponent<UISprite>();
        prompt.line.width = 400;
        prompt.stop1 = Child(prompt, "stop1").transform;
        prompt.stop2 = Child(prompt, "stop2").transform;
        prompt.InitPath(new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(10, 0, 30), new Vector3(10, 0, 40) }, 1, 2);
        Assert.Equal(-120, prompt.stop1.localPosition.x, 3);
        Assert.Equal(120, prompt.stop2.localPosition.x, 3);
    }

    [Fact]
    public void FullScreenEffectHidesAfterItsTimeAndRestartsWhenShownAgain() {
        var efx = new GameObject("full_screen_efx").AddComponent<UIFullScreenEfx>();
        var blood = Child(efx, "Blood", false);
        efx.ShowEfx(UIEfxType.Blood, 1);
        EngineHost.RunSeconds(0.5f, 0.1f);
        efx.ShowEfx(UIEfxType.Blood, 1);
        EngineHost.RunSeconds(0.8f, 0.1f);
        Assert.True(blood.activeSelf);
        EngineHost.RunSeconds(0.3f, 0.1f);
        Assert.False(blood.activeSelf);
    }

    [Fact]
    public void BranchCardClickClosesItAndRaisesFinish() {
        var branch = new GameObject("NewBranch").AddComponent<Branch>();
        branch.gameObject.SetActive(false);
        int finished = 0;
        System.Action onFinish = () => finished++;
        Branch.Finish += onFinish;
        try {
            branch.Show();
            branch.SendMessage("OnClick");
            Assert.Equal((false, 1), (branch.gameObject.activeSelf, finished));
        } finally {
            Branch.Finish -= onFinish;
        }
    }
}
