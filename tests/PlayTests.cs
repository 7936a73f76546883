/*
 * Checks the mod's play changes on fresh players from Host.Player, set in a story session in
 * SU_C04 unless a test asks otherwise. It covers the options page layout, jump boosts, run and
 * swim speeds, the noclip key, and the oneCycle, monkGates, tracking and pup settings acting on
 * food, rain, gates, scripts and spawns. Tests that change a setting restore its resting value
 * (oneCycle on, the tracking pair off) before returning.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayTests
{
    readonly SlugcatStats.Name Speedrunner = Host.Speedrunner;

    [Fact]
    public void LoadingRegistersTheOptionsAndHooksTheGameOnce()
    {
        // The options object is ConfigMenu with 11 configurables; each value control must sit 0 to
        // 5 units below the colon-ended label paired with it by order, and no item may lie below y
        // 0.
        Assert.Equal("ConfigMenu", Host.Options.GetType().Name);
        Assert.Equal(11, Host.Options.config.configurables.Count);
        Host.Options.Initialize();
        var page = Host.Options.Tabs.Single().items;
        var labels = page.OfType<Menu.Remix.MixedUI.OpLabel>().Where(l => l.text.EndsWith(":"));
        Assert.All(page.OfType<Menu.Remix.MixedUI.ValueTypes.UIconfig>().Zip(labels), pair => Assert.InRange(pair.Second.pos.y - pair.First.pos.y, 0f, 5f));
        Assert.All(page, item => Assert.True(item.pos.y >= 0f));
        // Initialising mods again still gives a jump boost of 9, so the hooks were not added a
        // second time.
        RWCustom.Custom.rainWorld.OnModsInit();
        var player = Host.Player(Speedrunner);
        player.Jump();
        Assert.Equal(9f, player.jumpBoost);
    }

    [Fact]
    public void SuperJumpBoostsOnlyTheSpeedrunner()
    {
        var white = Host.Player(SlugcatStats.Name.White);
        white.Jump();
        Assert.Equal(6f, white.jumpBoost);
    }

    /// <summary>
    /// Sets body mode, vertical input and opposite vertical speeds on the two chunks, then runs one
    /// UpdateBodyMode so the changed speeds can be read.
    /// </summary>
    static Player Moving(SlugcatStats.Name slugcat, Player.BodyModeIndex mode, string room = "SU_C04", int inputY = 0, float velY = 0f)
    {
        var player = Host.Player(slugcat, room: room);
        player.bodyMode = mode;
        player.input[0].y = inputY;
        player.bodyChunks[0].vel.y = velY;
        player.bodyChunks[1].vel.y = -velY;
        player.UpdateBodyMode();
        return player;
    }

    [Fact]
    public void FastMovingAddsTheFeaturesToTheRunSpeeds()
    {
        var running = Moving(Speedrunner, Player.BodyModeIndex.Default);
        // Default mode gives 5.7 in both speed slots and no boost, a flip adds a boost of 0.75,
        // and crawling gives 5.2 against White's 4.2.
        Assert.Equal(new[] { 5.7f, 5.7f }, running.dynamicRunSpeed);
        Assert.Equal(0f, running.jumpBoost);
        var flipping = Host.Player(Speedrunner);
        flipping.animation = Player.AnimationIndex.Flip;
        flipping.UpdateBodyMode();
        Assert.Equal(0.75f, flipping.jumpBoost);
        Assert.Equal(new[] { 5.2f, 5.2f }, Moving(Speedrunner, Player.BodyModeIndex.Crawl).dynamicRunSpeed);
        Assert.Equal(new[] { 4.2f, 4.2f }, Moving(SlugcatStats.Name.White, Player.BodyModeIndex.Crawl).dynamicRunSpeed);
    }

    [Fact]
    public void FastSwimmingSpeedsUpAndTurnsToTheInputOutsideSB_L01()
    {
        // Swimming up with chunk speeds 2 and -2 gives run speeds 46.2 and 15.2 and sets both
        // chunks to 12 upward; down input gives -12, and no input leaves 2 and -2. In SB_L01 the
        // speeds stay at 4.2 and chunk speed stays at 2.
        var up = Moving(Speedrunner, Player.BodyModeIndex.Swimming, inputY: 1, velY: 2f);
        Assert.Equal(46.2f, up.dynamicRunSpeed[0], 3);
        Assert.Equal(15.2f, up.dynamicRunSpeed[1], 3);
        Assert.Equal(new[] { 12f, 12f }, up.bodyChunks.Select(c => c.vel.y));
        var down = Moving(Speedrunner, Player.BodyModeIndex.Swimming, inputY: -1, velY: 2f);
        Assert.Equal(new[] { -12f, -12f }, down.bodyChunks.Select(c => c.vel.y));
        var still = Moving(Speedrunner, Player.BodyModeIndex.Swimming, velY: 2f);
        Assert.Equal(new[] { 2f, -2f }, still.bodyChunks.Select(c => c.vel.y));
        var sb = Moving(Speedrunner, Player.BodyModeIndex.Swimming, "SB_L01", 1, 2f);
        Assert.Equal(new[] { 4.2f, 4.2f }, sb.dynamicRunSpeed);
        Assert.Equal(2f, sb.bodyChunks[0].vel.y);
    }

    [Fact]
    public void NoclipWhileTheKeyIsHeld()
    {
        var player = Host.Player(Speedrunner);
        player.bodyChunks[0].vel = new Vector2(3f, 4f);
        player.Update(true);
        // Without the key, collision stays on, the first chunk link stays 17 long, and the player
        // gets an entry in the mod's PlayerCWT table.
        Assert.True(player.bodyChunks.All(c => c.collideWithTerrain && c.collideWithObjects));
        Assert.Equal(17f, player.bodyChunkConnections[0].distance);
        var table = Host.Mod.GetType("Speedrunner.ExtensionMethods").GetField("PlayerCWT").GetValue(null);
        Assert.True((bool)table.GetType().GetMethod("TryGetValue").Invoke(table, new object[] { player, null }));

        // Holding V for one update turns off collision and zeroes chunk speeds and link distance
        // for the Speedrunner, while a White player still collides; finally releases the key even
        // if an assert throws.
        Input.held.Add(KeyCode.V);
        try
        {
            player.Update(true);
            var white = Host.Player(SlugcatStats.Name.White);
            white.Update(true);
            Assert.True(white.bodyChunks[0].collideWithTerrain);
        }
        finally
        {
            Input.held.Clear();
        }
        Assert.True(player.bodyChunks.All(c => !c.collideWithTerrain && !c.collideWithObjects && c.vel.x == 0f && c.vel.y == 0f));
        Assert.Equal(0f, player.bodyChunkConnections[0].distance);
        player.Update(true);
        Assert.True(player.bodyChunks.All(c => c.collideWithTerrain && c.collideWithObjects));
        Assert.Equal(17f, player.bodyChunkConnections[0].distance);
    }

    [Fact]
    public void OneCycleFoodMeter()
    {
        Host.Setting("oneCycle", true);
        // With oneCycle on, the mod's slugcat gets a 43 by 43 meter; White, or oneCycle off, gives
        // 7 and 4.
        Assert.Equal((43, 43), Meter(Speedrunner));
        Assert.Equal((7, 4), Meter(SlugcatStats.Name.White));
        Host.Setting("oneCycle", false);
        Assert.Equal((7, 4), Meter(Speedrunner));
        Host.Setting("oneCycle", true);

        static (int, int) Meter(SlugcatStats.Name name)
        {
            var meter = SlugcatStats.SlugcatFoodMeter(name);
            return (meter.x, meter.y);
        }
    }

    [Theory]
    [InlineData("Speedrunner", true, true, 40f, 100f)]
    [InlineData("Speedrunner", true, false, 20f, 20f)]
    [InlineData("White", true, true, 20f, 20f)]
    public void OneCycleRainCycleLength(string slugcat, bool story, bool oneCycle, float min, float max)
    {
        Host.Setting("oneCycle", oneCycle);
        var world = Host.Player(new SlugcatStats.Name(slugcat), story).room.world;
        // Built with 20, the length divided by 2400 is 40 to 100 in a oneCycle Speedrunner story
        // and exactly 20 otherwise, the value passed in.
        var minutes = new RainCycle(world, 20f).cycleLength / 2400f;
        Assert.InRange(minutes, min, max);
        Host.Setting("oneCycle", true);
    }

    [Fact]
    public void NoFoodInOneCycleStories()
    {
        Host.Setting("oneCycle", true);
        // AddFood(2) is blocked only in a oneCycle Speedrunner story; arena, White, or oneCycle
        // off all end at 2.
        Assert.Equal(0, Fed(Host.Player(Speedrunner)));
        Assert.Equal(2, Fed(Host.Player(Speedrunner, story: false)));
        Assert.Equal(2, Fed(Host.Player(SlugcatStats.Name.White)));
        Host.Setting("oneCycle", false);
        Assert.Equal(2, Fed(Host.Player(Speedrunner)));
        Host.Setting("oneCycle", true);

        static int Fed(Player player)
        {
            player.AddFood(2);
            return player.playerState.foodInStomach;
        }
    }

    [Fact]
    public void MonkGatesForTheOneCycleCharacter()
    {
        var save = new DeathPersistentSaveData();
        Host.Setting("monkGates", true);
        // monkGates opens unlocked gates to the mod's slugcat but not to White; with it off, the
        // Speedrunner loses them while Yellow keeps them.
        Assert.True(save.CanUseUnlockedGates(Speedrunner));
        Assert.False(save.CanUseUnlockedGates(SlugcatStats.Name.White));
        Host.Setting("monkGates", false);
        Assert.False(save.CanUseUnlockedGates(Speedrunner));
        Assert.True(save.CanUseUnlockedGates(SlugcatStats.Name.Yellow));
    }

    [Fact]
    public void OEGateIsMetInASpeedrunnerSave()
    {
        // The custom OE gate requirement passes in a Speedrunner session and fails in White's.
        Assert.True(new RegionGate { room = Host.Player(Speedrunner).room }.customOEGateRequirements());
        Assert.False(new RegionGate { room = Host.Player(SlugcatStats.Name.White).room }.customOEGateRequirements());
    }

    [Fact]
    public void SU_A43SuperJumpOnlyIsDestroyedInASpeedrunnerStory()
    {
        var script = new RoomSpecificScript.SU_A43SuperJumpOnly { room = Host.Player(Speedrunner).room };
        // In a Speedrunner story the script is slated for deletion and the update does not set
        // evenUpdate; in White's story it stays and sets it.
        script.Update(true);
        Assert.True(script.slatedForDeletetion);
        Assert.False(script.evenUpdate);
        var other = new RoomSpecificScript.SU_A43SuperJumpOnly { room = Host.Player(SlugcatStats.Name.White).room };
        other.Update(true);
        Assert.False(other.slatedForDeletetion);
        Assert.True(other.evenUpdate);
    }

    [Fact]
    public void SlugpupsInASpeedrunnerSave()
    {
        static int Pups(SlugcatStats.Name name) => Host.Player(name).room.game.GetStorySession.slugPupMaxCount;
        Host.Setting("oneCycle", true);
        // oneCycle raises the pup cap to 1000 for the mod's slugcat, against 2 without it and 1
        // for White; with the private ModEnabled_PupsForEveryone flag set it drops to 1, and
        // reflection resets the flag afterwards.
        Assert.Equal(1000, Pups(Speedrunner));
        Assert.Equal(1, Pups(SlugcatStats.Name.White));
        Host.Setting("oneCycle", false);
        Assert.Equal(2, Pups(Speedrunner));
        Host.Setting("oneCycle", true);
        var pupsForEveryone = Host.Mod.GetType("Speedrunner.Plugin").GetField("ModEnabled_PupsForEveryone", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.False((bool)pupsForEveryone.GetValue(null));
        pupsForEveryone.SetValue(null, true);
        Assert.Equal(1, Pups(Speedrunner));
        pupsForEveryone.SetValue(null, false);
    }

    /// <summary>
    /// Realises a stateless abstract creature in a room for the given slugcat and session type,
    /// capturing the console, and casts the result to Player.
    /// </summary>
    static Player Tracked(SlugcatStats.Name slugcat, bool story, int spawner, out string log)
    {
        var creature = new AbstractCreature(Host.Player(slugcat, story).room.world, new CreatureTemplate(), null, new WorldCoordinate(), new EntityID { spawner = spawner });
        log = Host.Log(creature.Realize);
        return (Player)creature.realizedCreature;
    }

    [Fact]
    public void TrackingAddsAQuaternionToSpawnedPlayers()
    {
        Host.Setting("tracking", true);
        Host.Setting("meanTracking", false);
        // Tracking adds one quaternion in 0 to 4096 to a spawner 0 Speedrunner and logs it, adds
        // none for spawner -1, and for White only logs a near-miss message.
        var quaternion = Tracked(Speedrunner, true, 0, out var log).quaternions.Single();
        Assert.InRange(quaternion.x, 0f, 4096f);
        Assert.InRange(quaternion.y, 0f, 4096f);
        Assert.Contains("just added quart to player", log);
        Assert.Empty(Tracked(Speedrunner, true, -1, out _).quaternions);
        Assert.Empty(Tracked(SlugcatStats.Name.White, true, 0, out log).quaternions);
        Assert.Contains("would of triggered but something is off", log);

        Host.Setting("meanTracking", true);
        // meanTracking adds the quaternion even for an arena White, at fixed coordinates; with
        // tracking off nothing is added.
        quaternion = Tracked(SlugcatStats.Name.White, false, 0, out _).quaternions.Single();
        Assert.Equal((3704.03f, 3307.34f), (quaternion.x, quaternion.y));
        Host.Setting("tracking", false);
        Assert.Empty(Tracked(Speedrunner, true, 0, out _).quaternions);
        Host.Setting("meanTracking", false);
    }

    [Fact]
    public void PlayerStateCopyLogsItsConditions()
    {
        Host.Setting("meanTracking", true);
        var state = new PlayerState(0);
        var log = Host.Log(() => state.Copy(new PlayerState(0) { alive = false, deathCount = 2 }));
        // The last word of each of the first five log lines gives the conditions for copying a
        // dead state with two deaths, and LAYDIE must not appear.
        Assert.Equal(new[] { "True", "False", "True", "True", "True" }, log.Split('\n').Select(l => l.Split(' ').Last().Trim()).Take(5));
        Assert.DoesNotContain("LAYDIE", log);
        Host.Setting("meanTracking", false);
    }
}
