/*
 * Runs gameplay components inside a fresh engine rig: player turning and attacks, the swept blade
 * hit box, pickups and breakable obstacles, paying doors, sensor traps, the trunk, the cauldron
 * and a demo goblin. Each test calls Rig.Start first and builds its objects inside Host.Build. It
 * then drives them by setting input axes, stepping frames or seconds, and sending the messages
 * that collisions and animation events would send. The Cauldron and Door helpers build components
 * through Rig.Add's name-value lists, Health reads private state by reflection, and Noises counts
 * spawned noise objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Health is the number of damage points the cauldron takes before it clears; in the trunk
    /// test, health 2 with damage 1 per hit means the second hit clears the game.
    /// </summary>
    private static Cauldron Cauldron(Rig.Level level, int health)
    {
        GameObject go = Rig.Go("Cauldron");
        go.AddComponent<BoxCollider>();
        return Rig.Add<Cauldron>(go, "soundPlayer", go.AddComponent<CriAtomSource>(), "gameEvent", level.events, "health", health,
            "bubbleParticle", go.AddComponent<ParticleSystem>(), "dustParticle", Rig.Go("Dust").AddComponent<ParticleSystem>(), "multiplyBubble", 2f,
            "liquid", go.AddComponent<SpriteRenderer>(), "particle", level.particle, "noise", level.noise, "noiseLife", 1f,
            "shakeCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f), "shakePower", 1f, "shakeTime", 0.2f);
    }

    /// <summary>
    /// GetField returns null if the private field is renamed, so GetValue then throws
    /// NullReferenceException rather than failing an assertion.
    /// </summary>
    private static int Health(Cauldron cauldron) =>
        (int)typeof(Cauldron).GetField("health", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cauldron);

    /// <summary>
    /// Instantiate names a copy after its prefab with "(Clone)" appended, so this counts copies of
    /// the level's "Noise" prefab, and only those at the scene root.
    /// </summary>
    private static int Noises() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().Count(g => g.name == "Noise(Clone)");

    [Fact]
    public void PlayerTurnsOnOneAxisAttacksAndHitsOncePerSwing()
    {
        Rig.Start();
        var level = new Rig.Level();
        Cauldron cauldron = null;
        // Health 5 means the first counted hit leaves 4 and the second leaves 3.
        Host.Build(() => cauldron = Cauldron(level, 5));
        Player player = level.player;
        Animator animator = player.GetComponent<Animator>();
        // A LockPlayerControl on the Attack state is what keeps the facing fixed further down,
        // while the axes change during the attack.
        Host.StateBehaviours(animator, "Attack", ScriptableObject.CreateInstance<LockPlayerControl>());

        Host.Axis("Horizontal", 0.7f);
        Host.Axis("Vertical", 0.7f);
        // The game has not started yet, so the input does not turn the player and the rotation
        // stays identity.
        Host.Step();
        Rig.Near(Quaternion.identity, player.transform.rotation);
        // Once the game starts, the player snaps to one axis. With equal magnitudes of 0.7 and 0.7
        // it faces forward, and with Vertical -0.5 against Horizontal 0.7 the larger Horizontal
        // wins and it faces right.
        level.Start();
        Rig.Near(Vector3.forward, player.transform.forward);
        Host.Axis("Vertical", -0.5f);
        Host.Step();
        Rig.Near(Vector3.right, player.transform.forward);
        // With the Attack state playing, Horizontal 0 and Vertical -0.5 would otherwise turn the
        // player backward, but the facing stays right.
        animator.Play("Attack");
        Host.Axis("Horizontal", 0f);
        Host.Step();
        Rig.Near(Vector3.right, player.transform.forward);
        Host.Press("Fire");
        Host.Step();
        Assert.True(animator.GetBool("Attack"));

        Collider target = cauldron.GetComponent<Collider>();
        // This first trigger enter comes before BeginAttack and does no damage. After BeginAttack,
        // two enters in the same swing count once, so health goes 5 to 4.
        player.SendMessage("OnTriggerEnter", target);
        player.SendMessage("BeginAttack", 0);
        player.SendMessage("OnTriggerEnter", target);
        player.SendMessage("OnTriggerEnter", target);
        Assert.Equal(4, Health(cauldron));
        // Hit stop sets AnimateSpeed to the container's speedHitStop of 0.1 for waitHitStop of 0.1
        // seconds, and 0.12 seconds is past that.
        Assert.Equal(0.1f, animator.GetFloat("AnimateSpeed"));
        Host.Seconds(0.12f);
        Assert.Equal(1f, animator.GetFloat("AnimateSpeed"));
        // EndAttack followed by BeginAttack opens a new swing, so the same target can be hit
        // again: 4 to 3.
        player.SendMessage("EndAttack", 0);
        player.SendMessage("BeginAttack", 0);
        player.SendMessage("OnTriggerEnter", target);
        Assert.Equal(3, Health(cauldron));
        Assert.Equal("Player_Attack_Hit", Rig.Sound(player).cueName);

        // Worked example: (3,0,4) has length 5, and normalized it is (0.6,0,0.8). Times blowPower
        // 2 that gives (1.2,0,1.6), and blowupPower 1 on y makes (1.2,1,1.6).
        var attack = new AttackParameterContainer { blowPower = 2f, blowupPower = 1f };
        Rig.Near(new Vector3(1.2f, 1f, 1.6f), attack.CalcForce(new Vector3(3f, 0f, 4f)));
    }

    [Fact]
    public void HitBoxCoversTheSweptBlade()
    {
        Rig.Start();
        Transform tip = null, root = null;
        MeshCollider collider = null;
        Host.Build(() =>
        {
            GameObject blade = Rig.Go("Blade");
            tip = Rig.Go("Tip", blade.transform).transform;
            tip.localPosition = new Vector3(0f, 0f, 2f);
            root = Rig.Go("Root", blade.transform).transform;
            // The test expects a MeshCollider to be present on the object once ComplementHitBox
            // has been added.
            collider = Rig.Go("HitBox").AddComponent<ComplementHitBox>().GetComponent<MeshCollider>();
            // Rig.Add finds the ComplementHitBox added just above and only sets its tip and root
            // fields.
            Rig.Add<ComplementHitBox>(collider.gameObject, "tipPosition", tip, "rootPosition", root);
        });
        // After one frame the collider must be a convex trigger.
        Host.Step();
        Assert.True(collider.isTrigger && collider.convex);
        // Turning the blade 90 degrees about y moves the tip from (0,0,2) to (2,0,0). The swept
        // mesh spans the old and new tip, so its bounds reach about 2 on both x and z. The ranges
        // of 1.9 to 2.1 allow for convex hull slack.
        tip.parent.rotation = Quaternion.Euler(0f, 90f, 0f);
        root.localPosition = new Vector3(0f, 0f, 0.1f);
        Host.Step();
        // Six vertices and 12 triangle indices, which make four triangles.
        Assert.Equal(6, collider.sharedMesh.vertices.Length);
        Assert.Equal(12, collider.sharedMesh.triangles.Length);
        Assert.InRange(collider.bounds.max.x, 1.9f, 2.1f);
        Assert.InRange(collider.bounds.max.z, 1.9f, 2.1f);
    }

    [Fact]
    public void PickupsAndObstaclesFillTheInventory()
    {
        Rig.Start();
        var level = new Rig.Level();
        // The acid density starts at 50, so one potion with deluteAcidDensityPerPotion 10 should
        // make the target 40.
        level.acid.SetRoomAcidDensity(50f);
        GameObject coin = Host.Prefab(() => Rig.Go("Coin"));
        Obstacle obstacle = null;
        Item key = null, potion = null, vase = null;
        Host.Build(() =>
        {
            GameObject go = Rig.Go("Box");
            obstacle = Rig.Add<Obstacle>(go, "soundPlayer", go.AddComponent<CriAtomSource>(), "_object", Rig.Go("Model", go.transform), "particle", level.particle,
                "coin", coin, "noise", level.noise, "noiseLife", 1f, "seName", "Box");
            // Each pickup's key is its object name, and breakable decides whether it can take
            // damage instead of only being collected.
            Item Pickup(string name, bool breakable)
            {
                GameObject item = Rig.Go(name);
                item.AddComponent<MeshRenderer>();
                return Rig.Add<Item>(item, "soundPlayer", item.AddComponent<CriAtomSource>(), "key", name, "particle", item.AddComponent<ParticleSystem>(),
                    "getParticle", level.particle, "isBreakable", breakable, "destroyParticle", level.particle);
            }
            key = Pickup("Key", false);
            potion = Pickup("Potion", false);
            vase = Pickup("Vase", true);
        });
        level.Start();
        // DestroyCount is stored as a string, and the test compares against this baseline rather
        // than a fixed number.
        int destroyed = int.Parse(StatisticsCounter.instance.GetValue("DestroyCount"));

        // Breaking the obstacle hides its first child model, adds one to DestroyCount, spawns one
        // noise and gives a coin. The coin counter shows "01" in the red activeColor, then turns
        // white again after a second.
        obstacle.AddDamage(level.player.transform, null);
        Assert.False(obstacle.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(destroyed + 1, int.Parse(StatisticsCounter.instance.GetValue("DestroyCount")));
        Assert.Equal(1, Noises());
        Assert.Equal("01", Rig.Shown(level.master.transform.Find("Coin")));
        Assert.Equal(new Color(1f, 0f, 0f), level.master.transform.Find("Coin").GetComponent<TMPro.TextMeshProUGUI>().color);
        Host.Seconds(1f);
        Assert.Equal(Color.white, level.master.transform.Find("Coin").GetComponent<TMPro.TextMeshProUGUI>().color);

        Collider player = level.player.GetComponent<Collider>();
        key.SendMessage("OnTriggerEnter", player);
        potion.SendMessage("OnTriggerEnter", player);
        // The breakable vase can be damaged once. After AddDamage it reports not damageable, and
        // touching it afterwards does not pick it up, so it survives the step.
        Assert.True(vase.IsDamagable(0));
        vase.AddDamage(level.player.transform, null);
        Assert.False(vase.IsDamagable(1));
        vase.SendMessage("OnTriggerEnter", player);
        // A destroyed object only compares equal to null after the frame ends, which is why the
        // check follows a Step.
        Host.Step();
        Assert.True(key == null && potion == null && vase != null);
        Assert.Equal("01", Rig.Shown(level.master.transform.Find("Key")));
        // 50 minus one potion of 10 gives a target density of 40.
        Assert.Equal(40f, level.acid.targetAcidDensity);

        // With one coin, spending two fails and leaves "01". The single key can be used once, and
        // the counter then shows "00".
        Assert.False(level.status.UseCoin(2));
        Assert.True(level.status.UseKey());
        Assert.False(level.status.UseKey());
        Assert.Equal("00", Rig.Shown(level.master.transform.Find("Key")));
        Assert.Equal("01", Rig.Shown(level.master.transform.Find("Coin")));
    }

    /// <summary>
    /// Every door opens to (0,3,0) over 0.2 seconds. Rig.Add sets pairs in order, so caller fields
    /// come after these defaults and can override them.
    /// </summary>
    private static T Door<T>(Rig.Level level, params object[] fields) where T : Door
    {
        GameObject go = Rig.Go(typeof(T).Name);
        return Rig.Add<T>(go, new object[] { "soundPlayer", go.AddComponent<CriAtomSource>(), "openTo", new Vector3(0f, 3f, 0f),
            "openCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "openTime", 0.2f, "openParticle", go.AddComponent<ParticleSystem>() }.Concat(fields).ToArray());
    }

    [Fact]
    public void DoorsOpenOnlyWhenThePlayerMayAndPays()
    {
        Rig.Start();
        var level = new Rig.Level();
        CoinDoor coinDoor = null;
        JailDoor jail = null;
        CanvasGroup price = null;
        Host.Build(() =>
        {
            price = Rig.Go("Price").AddComponent<CanvasGroup>();
            coinDoor = Door<CoinDoor>(level, "canvas", price, "text", Rig.Tmp(null), "needCoin", 2, "floatingSpeed", 10f);
            jail = Door<JailDoor>(level);
        });
        var touch = new Collision(level.player.GetComponent<Collider>());
        level.status.AddCoin();
        level.status.AddCoin();
        // The game has not started, so touching the coin door spends nothing. Both coins remain:
        // spending 0 succeeds, spending 3 fails, and the display stays "02".
        coinDoor.SendMessage("OnCollisionEnter", touch);
        Assert.True(level.status.UseCoin(0) && !level.status.UseCoin(3));
        Assert.Equal("02", Rig.Shown(level.master.transform.Find("Coin")));

        level.Start();
        // Entering the door's trigger fades its price canvas in to alpha 1 within 0.2 seconds.
        coinDoor.SendMessage("OnTriggerEnter", touch.collider);
        Host.Seconds(0.2f);
        Assert.Equal(1f, price.alpha);
        // Now the coin door takes needCoin 2, reaching "00", opens to (0,3,0) and hides the price.
        // The jail door stays shut because there is no key.
        coinDoor.SendMessage("OnCollisionEnter", touch);
        jail.SendMessage("OnCollisionEnter", touch);
        Host.Seconds(0.3f);
        Rig.Near(new Vector3(0f, 3f, 0f), coinDoor.transform.localPosition);
        Rig.Near(Vector3.zero, jail.transform.localPosition);
        Assert.Equal(0f, price.alpha);
        Assert.Equal("00", Rig.Shown(level.master.transform.Find("Coin")));

        // With a key, the jail door opens and the key count drops back to "00".
        level.status.ItemGet("Key");
        jail.SendMessage("OnCollisionEnter", touch);
        jail.SendMessage("OnCollisionEnter", touch);
        Host.Seconds(0.3f);
        Rig.Near(new Vector3(0f, 3f, 0f), jail.transform.localPosition);
        Assert.Equal("00", Rig.Shown(level.master.transform.Find("Key")));
    }

    [Fact]
    public void SensorTrapClosesItsDoorsUntilTheAreaLeaves()
    {
        Rig.Start();
        var level = new Rig.Level();
        SensorTrap trap = null;
        SensorDoor doors = null;
        Host.Build(() =>
        {
            GameObject group = Rig.Go("Doors");
            // Each door child holds a Mesh, and the assertions move these between activePos (up)
            // and inactivePos (down).
            for (int i = 0; i < 2; i++)
                Rig.Go("Mesh", Rig.Go("Door" + i, group.transform).transform);
            doors = Rig.Add<SensorDoor>(group, "soundPlayer", group.AddComponent<CriAtomSource>(), "activePos", Vector3.up, "inactivePos", Vector3.down,
                "activateTime", 0.1f, "activeParticle", level.particle);
            GameObject go = Rig.Go("Trap");
            trap = Rig.Add<SensorTrap>(go, "soundPlayer", go.AddComponent<CriAtomSource>(), "connectedDoor", doors, "DetectParticle", level.particle);
        });
        Collider player = level.player.GetComponent<Collider>();
        // The second enter while the trap is already triggered changes nothing. The trap and the
        // doors each start their sound only once, and one child appears under the trap.
        trap.SendMessage("OnTriggerEnter", player);
        trap.SendMessage("OnTriggerEnter", player);
        Host.Seconds(0.2f);
        Rig.Near(Vector3.up, doors.transform.GetChild(1).GetChild(0).localPosition);
        Assert.Equal(1, trap.transform.childCount);
        Assert.Equal(1, Rig.Sound(trap).startCount);
        Assert.Equal(1, Rig.Sound(doors).startCount);

        GameObject area = Rig.Go("Area");
        area.tag = "AreaRange";
        // A trigger tagged AreaRange leaving the doors puts their meshes back down with no frame
        // step. It also re-arms the trap, so the next enter plays the door sound a second time.
        doors.SendMessage("OnTriggerExit", area.AddComponent<BoxCollider>());
        Rig.Near(Vector3.down, doors.transform.GetChild(0).GetChild(0).localPosition);
        trap.SendMessage("OnTriggerEnter", player);
        Assert.Equal(2, Rig.Sound(doors).startCount);
    }

    [Fact]
    public void TrunkSwingsFromItsSideAndCauldronClearsOnItsLastHit()
    {
        Rig.Start();
        var level = new Rig.Level();
        Trunk trunk = null;
        Cauldron cauldron = null;
        Host.Build(() =>
        {
            GameObject go = Rig.Go("Trunk");
            trunk = Rig.Add<Trunk>(go, "soundPlayer", go.AddComponent<CriAtomSource>(), "root", go.transform, "tip", Rig.Go("Tip", go.transform).transform,
                "acceptAttackAngle", 60f, "swingTime", 0.1f, "swingCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "swingedRotation", Quaternion.Euler(0f, 0f, 30f));
            cauldron = Cauldron(level, 2);
        });
        Transform attacker = level.player.transform;
        // IsDamagable is true on the first call and false on an immediate second call.
        attacker.position = Vector3.left;
        Assert.True(trunk.IsDamagable(1));
        Assert.False(trunk.IsDamagable(1));
        // A hit from the left side leaves the trunk unrotated, while a hit from the right swings
        // it to 30 degrees about z within swingTime 0.1. A third hit leaves it there.
        trunk.AddDamage(attacker, null);
        Host.Seconds(0.2f);
        Rig.Near(Quaternion.identity, trunk.transform.rotation);
        attacker.position = Vector3.right;
        trunk.AddDamage(attacker, null);
        Host.Seconds(0.2f);
        Rig.Near(Quaternion.Euler(0f, 0f, 30f), trunk.transform.rotation);
        trunk.AddDamage(attacker, null);
        Host.Seconds(0.2f);
        Rig.Near(Quaternion.Euler(0f, 0f, 30f), trunk.transform.rotation);

        int cleared = 0;
        level.events.onGameClear += () => cleared++;
        var hit = new AttackParameterContainer { damage = 1, waitHitStop = 0.05f };
        // The first hit of damage 1 against health 2 does not clear the game. It plays the bang
        // cue and spawns one noise, and 0.1 seconds later, still inside shakeTime 0.2, the
        // cauldron is shaken off its origin.
        cauldron.AddDamage(attacker, hit);
        Assert.Equal((0, "Cauldron_Bang", 1), (cleared, Rig.Sound(cauldron).cueName, Noises()));
        Host.Seconds(0.1f);
        Assert.NotEqual(Vector3.zero, cauldron.transform.localPosition);
        // The second hit takes health to zero: the clear event fires once, the explosion cue
        // plays, bubble emission rises and no further damage is accepted.
        cauldron.AddDamage(attacker, hit);
        Assert.Equal((1, "Cauldron_Explosion"), (cleared, Rig.Sound(cauldron).cueName));
        Assert.Equal(4f, cauldron.GetComponent<ParticleSystem>().emission.rateOverTimeMultiplier);
        Assert.False(cauldron.IsDamagable(7));
    }

    [Fact]
    public void GoblinDemoPlaysItsAnimationsAndTurnsWithTheMouse()
    {
        Rig.Start();
        GoblinDemo goblin = null;
        Host.Build(() =>
        {
            GameObject go = Rig.Go("Goblin");
            GameObject[] Parts(string name) => new[] { Rig.Go(name + "0", go.transform), Rig.Go(name + "1", go.transform) };
            // Both material slots share the same two blank textures.
            Texture[] textures = { Host.Blank<Texture>("t0"), Host.Blank<Texture>("t1") };
            goblin = Rig.Add<GoblinDemo>(go, "T", go.transform, "GoblinMat", Host.Blank<Material>("g"), "EquipMat", Host.Blank<Material>("e"),
                "GoblinTexture", textures, "EquipTexture", textures, "Weapons", Parts("W"), "Shield", Rig.Go("Shield", go.transform), "Armours", Parts("A"), "Helmet", Parts("H"));
            Rig.Go("Model", go.transform).AddComponent<Animator>();
        });
        Host.Step();
        Animator animator = goblin.GetComponentInChildren<Animator>();
        // Each demo call must switch the animator's state or parameter at once, with no frame step
        // between calls.
        goblin.Walk();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("walk"));
        goblin.die();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Death"));
        goblin.Atk();
        Assert.Equal(3f, animator.GetFloat("atk"));

        // Only the armour children A0 and A1 start with "A", so exactly one active armour is
        // counted.
        goblin.RandomEquip();
        Assert.Equal(1, Enumerable.Range(0, goblin.transform.childCount).Count(i => goblin.transform.GetChild(i).name.StartsWith("A") && goblin.transform.GetChild(i).gameObject.activeSelf));
        // Dragging with the left mouse held and Mouse X at -5 for one frame leaves the goblin's y
        // angle at 10 degrees, compared to three decimals.
        Host.Hold("Mouse0", true);
        Host.Axis("Mouse X", -5f);
        Host.Step();
        Assert.Equal(10f, goblin.transform.eulerAngles.y, 3);
    }
}
