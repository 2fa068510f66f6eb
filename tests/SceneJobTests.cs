/*
 * Tests scene-wide behaviours driven through UIState and the engine loop: objects shown or hidden
 * by the open parent menu, optional objects hidden at a low frame rate, and like particles that
 * are either auto-collected near expiry or collected on reaching the tap collector, with their
 * events and sounds.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

public class SceneJobTests : SceneTest
{
    [Fact]
    public void ParentMenuOpenerFollowsTheOpenParentMenu()
    {
        var ui = scene.Get<UIState>();
        GameObject wardrobeOnly = scene.Find("WardrobeControls"), notInWardrobe = scene.Find("StreamControls");
        ui.OpenMenu(Menu.Wardrobe);
        Assert.True(wardrobeOnly.activeSelf);
        Assert.False(notInWardrobe.activeSelf);
        // Opening BossActive after Wardrobe leaves the wardrobe-only controls shown. Only
        // returning to None hides them.
        ui.OpenMenu(Menu.BossActive);
        Assert.True(wardrobeOnly.activeSelf);
        ui.OpenMenu(Menu.None);
        Assert.False(wardrobeOnly.activeSelf);
        Assert.True(notInWardrobe.activeSelf);
    }

    [Fact]
    public void OptionalObjectsHideAtLowFrameRateAndComeBack()
    {
        // About 1.2 s at 10 fps hides CrowdLights, and 1.2 s back at 60 fps restores them.
        Wait(1.2f, 10);
        Assert.False(scene.Find("CrowdLights").activeSelf);
        Wait(1.2f, 60);
        Assert.True(scene.Find("CrowdLights").activeSelf);
    }

    [Fact]
    public void ParticlesNearExpiryAreAutoCollectedAndTriggeredOnesCollected()
    {
        var ps = scene.Find("LikeStream").GetComponent<ParticleSystem>();
        // A zero emission rate means only the particles emitted by hand are present.
        ps.rateOverTime = 0;
        var events = new List<ParticleEventType>();
        var sounds = new List<string>();
        scene.Get<UIState>().ParticleEvent.Subscribe(events.Add);
        AudioController.Instance.Played.Subscribe(e => sounds.Add(e.Name));
        Transform flights = scene.Find("CollectFlights").transform;

        // Still particles with a 1.3 s lifetime raise a single AUTOCOLLECT event for all three
        // within 0.55 s. Each spawns a flight object and no sound plays, and 0.6 s later the
        // flights and particles are gone.
        ps.startLifetime = 1.3f;
        ps.startSpeed = 0;
        ps.Emit(3);
        Wait(0.55f);
        Assert.Equal(new[] { ParticleEventType.AUTOCOLLECT }, events);
        Assert.Equal(3, flights.childCount);
        Assert.Empty(sounds);
        Wait(0.6f);
        Assert.Equal(0, flights.childCount);
        Assert.Equal(0, ps.particleCount);

        events.Clear();
        // Placing the emitter on the tap collector collects each particle in the next tick, with
        // one COLLECT event and one "Collect" sound each. The particles are gone one tick later.
        ps.transform.position = scene.Find("TapCollector").transform.position;
        ps.startLifetime = 5;
        ps.Emit(2);
        EngineLoop.Tick(1 / 60f);
        Assert.Equal(new[] { ParticleEventType.COLLECT, ParticleEventType.COLLECT }, events);
        Assert.Equal(new[] { "Collect", "Collect" }, sounds);
        EngineLoop.Tick(1 / 60f);
        Assert.Equal(0, ps.particleCount);
    }
}
