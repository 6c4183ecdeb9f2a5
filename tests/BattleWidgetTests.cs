/*
 * Drives three battle HUD widgets through the engine host and checks what they visibly do: the
 * rocker's axis events and thumb offset while pressed and after release, the route prompt's stop
 * markers, and the full-screen effect's timed hide. Each test builds its own GameObjects. The
 * static rocker event is the only shared state, so the handler is removed in a finally block.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleWidgetTests : GameTest {
    /// <summary>
    /// Parents a new named object to the given component without keeping world position, so the
    /// positions asserted later are local to the parent.
    /// </summary>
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
        // Records each event as its press flag and axis text, so the sequence can be compared to
        // the expected strings.
        Rocker.RockerHandler handler = r => seen.Add(r.isPress + " " + r.axis);
        Rocker.RockerEvent += handler;
        try {
            // The expected results for this touch are an axis of (1, 0) and a thumb x of 100, so
            // the axis is reported clamped and the thumb stops at its limit.
            UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(940, 360) };
            rocker.SendMessage("OnPress", true);
            EngineHost.Run(2);
            // Two frames while held give two identical events, so the event fires every frame the
            // rocker is pressed, not just once on press.
            Assert.Equal(new[] { held, held }, seen);
            Assert.Equal(100, rocker.thumb.localPosition.x, 3);
            rocker.SendMessage("OnPress", false);
            EngineHost.Run(2);
            // Release adds exactly one event with a zero axis over the next two frames, and the
            // thumb returns to the centre.
            Assert.Equal(new[] { held, held, "False " + Vector2.zero }, seen);
            Assert.Equal(Vector3.zero, rocker.thumb.localPosition);
        } finally {
            Rocker.RockerEvent -= handler;
        }
    }

    [Fact]
    public void PromptPlacesTheStopsAlongTheRoute() {
        var prompt = new GameObject("prompt2").AddComponent<UIPrompt>();
        prompt.line = Child(prompt, "line").AddComponent<UISprite>();
        prompt.line.width = 400;
        prompt.stop1 = Child(prompt, "stop1").transform;
        prompt.stop2 = Child(prompt, "stop2").transform;
        prompt.InitPath(new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(10, 0, 30), new Vector3(10, 0, 40) }, 1, 2);
        // For this four-point route and the arguments 1 and 2, the stops are expected at −120 and
        // 120, symmetric about the centre of the 400-wide line.
        Assert.Equal(-120, prompt.stop1.localPosition.x, 3);
        Assert.Equal(120, prompt.stop2.localPosition.x, 3);
    }

    [Fact]
    public void FullScreenEffectHidesAfterItsTimeAndRestartsWhenShownAgain() {
        var efx = new GameObject("full_screen_efx").AddComponent<UIFullScreenEfx>();
        var blood = Child(efx, "Blood", false);
        efx.ShowEfx(UIEfxType.Blood, 1);
        // Showing again at 0.5 s restarts the 1 s timer. At 1.3 s overall (0.8 s after the
        // restart) the blood is still shown, and by 1.6 s (1.1 s after the restart) it is hidden.
        EngineHost.RunSeconds(0.5f, 0.1f);
        efx.ShowEfx(UIEfxType.Blood, 1);
        EngineHost.RunSeconds(0.8f, 0.1f);
        Assert.True(blood.activeSelf);
        EngineHost.RunSeconds(0.3f, 0.1f);
        Assert.False(blood.activeSelf);
    }
}
