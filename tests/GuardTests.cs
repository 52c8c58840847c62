/*
 * Drives guard, noise, acid and music components through the test host. Each test calls Rig.Start,
 * builds objects inside Host.Build, and advances frames with Host.Step or simulated time with
 * Host.Seconds. It then asserts on positions, flags, statistics and sound players. MakeGuard puts
 * one guard under its own Room and wires its sound source and exclamation mark to the level's
 * events, noise and particle objects. Wake fires the scene-loaded callback and then a trigger
 * entry, and the tests call it before they expect a guard to move or react.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GuardTests
{
    /// <summary>
    /// Gives a test the guard's Room, EnemyMovement and Enemy. Movement and Enemy sit on the same
    /// object, which is a child of the room.
    /// </summary>
    private sealed class Guard
    {
        public Room room;
        public EnemyMovement movement;
        public Enemy enemy;
    }

    /// <summary>
    /// The route is passed unchanged as destinationsList, and detectWait defaults to 100 (the noise
    /// test passes 0). Enemy and EnemyMovement share one sound source and one Exclamation. The
    /// layerMask keeps only layer 8, which the detection test gives the player so that the guard's
    /// box cast can find it.
    /// </summary>
    private static Guard MakeGuard(Rig.Level level, Vector4[] route, int detectWait = 100)
    {
        var guard = new Guard { room = Rig.Go("Room").AddComponent<Room>() };
        GameObject go = Rig.Go("Guard", guard.room.transform);
        go.AddComponent<Rigidbody>();
        go.AddComponent<Animator>();
        GameObject mark = Rig.Go("Mark", go.transform);
        mark.AddComponent<MeshRenderer>();
        mark.AddComponent<TextMeshPro>();
        Exclamation exclamation = Rig.Add<Exclamation>(mark, "origin", mark.transform, "activateTime", 0.1f,
            "alphaCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "positionCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        CriAtomSource sound = go.AddComponent<CriAtomSource>();
        guard.movement = Rig.Add<EnemyMovement>(go, "_gameEvent", level.events, "soundPlayer", sound, "destinationsList", route, "angleSpeed", 3600f,
            "moveSpeed", 2f, "boxCastOrigin", go.transform, "boxHalfExtents", new Vector3(0.5f, 0.5f, 0.5f), "layerMask", (LayerMask)(1 << 8),
            "viewAngle", 45f, "detectWait", detectWait, "clubTip", go.transform, "clubParticle", go.AddComponent<ParticleSystem>(),
            "slapParticle", level.particle, "exclamation", exclamation);
        guard.enemy = Rig.Add<Enemy>(go, "soundPlayer", sound, "physicsCollider", go.AddComponent<BoxCollider>(), "noise", level.noise, "noiseLife", 0.5f,
            "destroyDelay", 0.2f, "hitParticle", level.particle, "exclamation", exclamation);
        return guard;
    }

    /// <summary>
    /// Returns a fresh collider tagged AreaRange, the tag that Wake's trigger message carries into
    /// the guard.
    /// </summary>
    private static Collider Area()
    {
        GameObject area = Rig.Go("Area");
        area.tag = "AreaRange";
        return area.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// Marks the scene as loaded first, then reports entry into an AreaRange collider. Every test
    /// that expects the guard to react calls this after the build steps.
    /// </summary>
    private static void Wake(Guard guard)
    {
        AddressableSceneManager.instance.onSceneLoaded();
        guard.movement.SendMessage("OnTriggerEnter", Area());
    }

    [Fact]
    public void GuardWalksItsLoopedRouteAndStopsExactlyAtEachLegEnd()
    {
        Rig.Start();
        var level = new Rig.Level();
        Guard guard = null;
        // The first leg is expected to end at z 1.01 and the second at x 0.5.
        Host.Build(() => guard = MakeGuard(level, new[] { new Vector4(0f, 1f, 1.01f, 0.1f), new Vector4(1f, 0f, 0.5f, 1f) }));
        Host.Step(2);
        Wake(guard);
        // At moveSpeed 2 the guard could cover 1.04 in 0.52 s. Expecting exactly z 1.01 checks
        // that it stops at the leg end instead of passing it.
        Host.Seconds(0.52f);
        Rig.Near(new Vector3(0f, 0f, 1.01f), guard.movement.transform.position);
        Assert.True(guard.movement.GetComponent<Animator>().GetBool("IsWalk"));
        Host.Seconds(0.1f);
        // Walking is expected to stop within 0.1 s of reaching the first leg end.
        Assert.False(guard.movement.GetComponent<Animator>().GetBool("IsWalk"));
        Host.Seconds(0.4f);
        Rig.Near(new Vector3(0.5f, 0f, 1.01f), guard.movement.transform.position);
        Host.Seconds(1f);
        // After another second the guard is expected to face forward again as the looped route
        // goes on.
        Rig.Near(Vector3.forward, guard.movement.transform.forward);
    }

    [Fact]
    public void GuardSpotsThePlayerAheadUnlessHitDuringTheDelay()
    {
        Rig.Start();
        var level = new Rig.Level();
        // Layer 8 puts the player inside the guards' layerMask. At z 5, one guard sees it from the
        // origin and the other from z 2.
        level.player.gameObject.layer = 8;
        level.player.transform.position = new Vector3(0f, 0f, 5f);
        Guard seeing = null, hit = null;
        Host.Build(() =>
        {
            seeing = MakeGuard(level, new[] { new Vector4(0f, 1f, 0f, 10f) });
            hit = MakeGuard(level, new[] { new Vector4(0f, 1f, 0f, 10f) });
            hit.room.transform.position = new Vector3(0f, 0f, 2f);
        });
        // Classic mode is on here, and the MissCount and TempKillCount checks below run under it.
        GameConfig.instance.classic.Value = true;
        int detected = 0;
        level.events.onPlayerDetected += () => detected++;
        Host.Step(2);
        level.Start();
        Wake(seeing);
        Wake(hit);
        Host.Step(2);
        var swing = new AttackParameterContainer { waitHitStop = 0.05f, blowPower = 1f };
        swing.GenerateTempID();
        // The same swing ID is expected to be damageable only once: the first query is true and a
        // repeat is false.
        Assert.True(hit.enemy.IsDamagable(swing.tempID()));
        Assert.False(hit.enemy.IsDamagable(swing.tempID()));
        // The hit lands within the default detect delay, so the struck guard must not raise a
        // detection of its own.
        hit.enemy.AddDamage(level.player.transform, swing);
        Host.Seconds(0.3f);

        Assert.True(seeing.movement.isDetected && !hit.movement.isDetected);
        // Only the unhit guard's sighting counts, so the detection event fires once and the alert
        // music starts with alertNum 1.
        Assert.Equal(1, detected);
        Assert.Equal(1, level.bgm.alertNum);
        Assert.Equal("BGM_MainGame_Alert", Rig.Sound(level.master.transform).cueName);
        Assert.Equal("1", StatisticsCounter.instance.GetValue("MissCount"));
        Assert.Equal("1", StatisticsCounter.instance.GetValue("TempKillCount"));
        Assert.True(seeing.movement.GetComponentInChildren<MeshRenderer>().enabled);
        // The struck guard is expected to be deactivated while its Rigidbody keeps a nonzero
        // velocity from the blow.
        Assert.False(hit.movement.gameObject.activeSelf);
        Assert.NotEqual(Vector3.zero, hit.movement.GetComponent<Rigidbody>().velocity);

        // Leaving the room brings the downed guard back, and an alert through the room then
        // detects it directly, raising alertNum to 2.
        hit.room.onRoomExit();
        Assert.True(hit.movement.gameObject.activeSelf);
        hit.room.onAlert(level.player.transform);
        Assert.True(hit.movement.isDetected);
        Assert.Equal(2, level.bgm.alertNum);
        seeing.movement.OnSlapFloor();
        // Two slaps from the same guard still leave a single alerting count.
        seeing.movement.OnSlapFloor();
        Assert.Equal(1, level.acid.numAlertingCount);
    }

    [Fact]
    public void NoiseRingGrowsFadesAlertsGuardsAndEnds()
    {
        Rig.Start();
        var level = new Rig.Level();
        NoiseGenerator generator = null;
        Guard guard = null;
        Host.Build(() =>
        {
            GameObject go = Rig.Go("Generator");
            generator = Rig.Add<NoiseGenerator>(go, "soundPlayer", go.AddComponent<CriAtomSource>(), "noise", level.noise, "noiseLife", 0.5f);
            // detectWait 0 lets the guard react on the frame the noise reaches it. The room at x 3
            // places it to the right of the generator.
            guard = MakeGuard(level, new[] { new Vector4(0f, 1f, 0f, 10f) }, 0);
            guard.room.transform.position = new Vector3(3f, 0f, 0f);
        });
        Host.Step(2);
        Wake(guard);
        Collider player = level.player.GetComponent<Collider>();
        GameConfig.instance.mute.Value = true;
        // With mute on, the player's trigger entry spawns no noise. With mute off, the same entry
        // plays the NoiseGenerator cue.
        generator.SendMessage("OnTriggerEnter", player);
        Assert.Null(Noise());
        GameConfig.instance.mute.Value = false;
        generator.SendMessage("OnTriggerEnter", player);
        Assert.Equal("NoiseGenerator", Rig.Sound(generator).cueName);
        // At 0.25 s, half of noiseLife 0.5, the ring is expected at about half scale and half
        // alpha. It is also unparented at the scene root, which is where Noise() looks.
        Host.Seconds(0.25f);
        Noise noise = Noise();
        Assert.Null(noise.transform.parent);
        Assert.InRange(noise.transform.localScale.x, 0.4f, 0.5f);
        Assert.InRange(noise.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
        noise.SendMessage("OnTriggerEnter", guard.movement.GetComponent<Collider>());
        Host.Step(2);
        Assert.True(guard.movement.isDetected);
        // Facing Vector3.left means the guard turned toward the noise, which lies on the negative
        // x side of its room.
        Rig.Near(Vector3.left, guard.movement.transform.forward);
        Host.Seconds(0.3f);
        // By 0.55 s the 0.5 s noise life has passed, so no Noise remains at the root.
        Assert.Null(Noise());
    }

    /// <summary>
    /// Scans only root objects of the active scene and returns the first Noise found, or null when
    /// there is none.
    /// </summary>
    private static Noise Noise() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().Select(g => g.GetComponent<Noise>()).FirstOrDefault(n => n != null);

    [Fact]
    public void AcidRisesWithAlertsDamagesOnceAndShowsItsDensity()
    {
        Rig.Start();
        var level = new Rig.Level();
        Image bar = null;
        AsidDensityViewer viewer = null;
        AcidFog fog = null;
        GameObject cloud = null;
        Material material = Host.Blank<Material>("fog");
        // The shared material keeps 0.8, and the fog's per-renderer material is expected to carry
        // the scaled alpha.
        material.SetFloat("_Alpha", 0.8f);
        Host.Build(() =>
        {
            GameObject go = Rig.Go("Damager");
            bar = go.AddComponent<Image>();
            Rig.Add<AcidDamager>(go, "gameEvent", level.events, "acidManager", level.acid, "lifeBar", Rig.Add<UIBarScript>(go, "bar", bar),
                "life", 10f, "coefLifeOnCasual", 2f, "coefDamage", 1f);
            cloud = Rig.Go("Cloud");
            cloud.AddComponent<MeshRenderer>().sharedMaterial = material;
            fog = Rig.Add<AcidFog>(Rig.Go("Fog"), "alphaSpeed", 10f, "fogs", new[] { cloud });
            TextMeshProUGUI text = Rig.Tmp(null, "Density");
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.black, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
            viewer = Rig.Add<AsidDensityViewer>(text.gameObject, "acidManager", level.acid, "acidFog", fog, "color", gradient, "speed", 100f, "updateTime", 0.1f);
        });
        AddressableSceneManager.instance.onSceneLoaded();
        level.acid.SetRoomAcidDensity(60f);
        level.status.ItemGet("Potion");
        // The potion lowers the target from the room value of 60 to 50.
        Assert.Equal(50f, level.acid.targetAcidDensity);
        level.acid.numAlertingCount = 2;
        // With two guards alerting, one second brings the target back up to 60.
        Host.Seconds(1f);
        Assert.Equal(60f, level.acid.targetAcidDensity, 2);
        level.acid.numAlertingCount = 0;
        Host.Seconds(0.5f);
        // With no alerts the target falls 5 every 0.5 s, so it takes one second to get from 60
        // back to 50.
        Assert.Equal(55f, level.acid.targetAcidDensity, 2);
        Host.Seconds(0.5f);
        Assert.Equal(50f, level.acid.targetAcidDensity, 2);
        Host.Seconds(0.2f);
        Assert.Equal("50.00<size=50%>%", Rig.Shown(viewer));
        // The white-to-black gradient sampled at density 50 of 100 gives red 0.5.
        Assert.Equal(0.5f, viewer.GetComponent<TextMeshProUGUI>().color.r, 3);
        // The cloud alpha is 0.8 scaled by half density, which gives 0.4.
        Assert.Equal(0.4f, cloud.GetComponent<Renderer>().material.GetFloat("_Alpha"), 3);
        Assert.Equal(0.8f, material.GetFloat("_Alpha"));

        int downed = 0;
        level.events.onPlayerDowned += () => downed++;
        level.Start();
        Host.Seconds(0.2f);
        // Damage starts only after level.Start. The life bar is then expected near 0.55 after 0.2
        // s, and the player is downed exactly once by 0.7 s.
        Assert.Equal(0.55f, bar.fillAmount, 2);
        Host.Seconds(0.5f);
        Assert.Equal(1, downed);
        level.acid.numAlertingCount = 1;
        // Game clear drops the target density to 0 even while a guard still counts as alerting.
        level.events.onGameClear();
        Assert.Equal(0f, level.acid.targetAcidDensity);
    }

    [Fact]
    public void MusicCrossfadesOnTheFirstAlertOnlyAndMenuSoundsPlay()
    {
        Rig.Start();
        var level = new Rig.Level(false);
        CriAtomExPlayer player = Rig.Sound(level.master.transform);
        level.Start();
        Assert.Equal("BGM_MainGame", player.cueName);
        // With time scale at 0.5 the crossfade is still expected to use 2000, and the alert cue is
        // the second start of the player.
        Time.timeScale = 0.5f;
        level.bgm.alertNum = 1;
        Assert.Equal(("BGM_MainGame_Alert", 2000, 2), (player.cueName, player.fadeInTime, player.startCount));
        level.bgm.alertNum = 2;
        // A second alert starts no new cue, but TempAlertCount still rises to 2.
        Assert.Equal(2, player.startCount);
        Assert.Equal("2", StatisticsCounter.instance.GetValue("TempAlertCount"));
        level.bgm.alertNum = 0;
        // Falling back to zero alerts restarts the main cue, which is the third start.
        Assert.Equal(("BGM_MainGame", 3), (player.cueName, player.startCount));
        level.events.onPlayerDetected();
        // A player detection is expected to fade the music out over 2000 and leave the player
        // stopped.
        Assert.Equal((2000, CriAtomExPlayer.Status.Stop), (player.fadeOutTime, player.GetStatus()));

        SoundManager.instance.Play("System", "OK");
        CriAtomExPlayer menu = Rig.MenuSound();
        // Menu sounds use their own player, which holds the System acb and the OK cue.
        Assert.Equal(("System", "OK", CriAtomExPlayer.Status.Playing), (menu.acb.name, menu.cueName, menu.GetStatus()));
    }
}
