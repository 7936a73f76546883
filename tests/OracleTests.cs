/*
 * Checks the mod's oracle changes on bare oracles and behaviours placed in a room built by
 * Host.Player, whose campaign decides which branch runs. It covers Pebbles' first meeting and
 * Moon's post-mark talk read from the mod's text, Moon's pearl intro gaining a line, the text
 * loader's line forms and English fallback, pearl signalling and gut spills, and neuron bites.
 * Tests that switch skippableEncounter off turn it back on before ending.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Conversation;

public class OracleTests
{
    readonly SlugcatStats.Name Speedrunner = Host.Speedrunner;

    static Oracle.Oracle Oracle(SlugcatStats.Name campaign, Oracle.OracleID id) => new Oracle.Oracle { ID = id, room = Host.Player(campaign).room };

    /// <summary>
    /// Keeps only text events, in order; special and pause events are dropped.
    /// </summary>
    static string[] Texts(Conversation conversation) => conversation.events.OfType<TextEvent>().Select(e => e.text).ToArray();

    [Fact]
    public void PebblesFirstMeetingComesFromTheModsFile()
    {
        var behavior = new SSOracleBehavior { oracle = Oracle(Speedrunner, global::Oracle.OracleID.SS) };
        var meeting = new SSOracleBehavior.PebblesConversation(behavior, ID.Pebbles_White);
        // Five events, one of them a special karma event, and building the talk records one
        // conversation had in the save.
        Assert.Equal(5, meeting.events.Count);
        Assert.Equal("karma", meeting.events.OfType<SpecialEvent>().Single().eventName);
        Assert.Equal(1, behavior.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad);

        var other = new SSOracleBehavior { oracle = Oracle(SlugcatStats.Name.White, global::Oracle.OracleID.SS) };
        Assert.Equal(new[] { "Hello, little creature." }, Texts(new SSOracleBehavior.PebblesConversation(other, ID.Pebbles_White)));
    }

    static SLOracleBehaviorHasMark Moon(SlugcatStats.Name campaign, out Player player)
    {
        var moon = new SLOracleBehaviorHasMark { oracle = Oracle(campaign, null) };
        player = new Player(campaign, moon.oracle.room);
        // Adding the player to game.Players as an abstract creature gives the talk a player to act
        // on; the player is handed back so its death can be checked.
        moon.oracle.room.game.Players.Add(new AbstractCreature(moon.oracle.room.world, new CreatureTemplate(), player, new WorldCoordinate(), new EntityID { spawner = -1 }));
        return moon;
    }

    [Fact]
    public void MoonAfterTheMarkTalksFromTheModsFileAndKillsThePlayers()
    {
        var talk = new SLOracleBehaviorHasMark.MoonConversation(ID.MoonFirstPostMarkConversation, Moon(Speedrunner, out var player));
        Assert.Equal(new[] { "Hello, little one. You move so quickly.", "I am sorry. I cannot keep up with you." }, Texts(talk));
        // For the mod's slugcat the post-mark talk kills the player; for White it stays alive.
        Assert.True(player.dead);

        talk = new SLOracleBehaviorHasMark.MoonConversation(ID.MoonFirstPostMarkConversation, Moon(SlugcatStats.Name.White, out player));
        Assert.Equal(new[] { "Hello, little creature." }, Texts(talk));
        Assert.False(player.dead);
        // Another conversation ID gets a single event even in the Speedrunner campaign.
        Assert.Single(new SLOracleBehaviorHasMark.MoonConversation(ID.Pebbles_White, Moon(Speedrunner, out _)).events);
    }

    [Fact]
    public void MoonsPearlIntroAddsALineForTheSpeedrunner()
    {
        var talk = new SLOracleBehaviorHasMark.MoonConversation(ID.Pebbles_White, Moon(Speedrunner, out _));
        talk.PearlIntro();
        Assert.Equal("You know, I'm surprised you have the time to bring me pearls, but I'll do my best to read this regardless.", Texts(talk).Last());
        talk = new SLOracleBehaviorHasMark.MoonConversation(ID.Pebbles_White, Moon(SlugcatStats.Name.White, out _));
        talk.PearlIntro();
        Assert.Equal("Oh, a pearl. Let me read it.", Texts(talk).Last());
    }

    /// <summary>
    /// Writes the text to text/text_eng/Rules.txt in a temp folder, makes that folder an active
    /// mod, sets MSC and the language, then calls the mod's public loader by reflection with Rules,
    /// or with Missing when text is null so no matching file exists. The finally block removes the
    /// mod and resets MSC and the language even if the loader throws.
    /// </summary>
    static Conversation Loaded(string text, bool msc = false, InGameTranslator.LanguageID language = null)
    {
        var folder = Path.Combine(Path.GetTempPath(), "speedrunner-text");
        Directory.CreateDirectory(Path.Combine(folder, "text", "text_eng"));
        File.WriteAllText(Path.Combine(folder, "text", "text_eng", "Rules.txt"), text);
        var mod = new ModManager.Mod { id = "rules", path = folder };
        ModManager.ActiveMods.Add(mod);
        ModManager.MSC = msc;
        RWCustom.Custom.rainWorld.inGameTranslator.currentLanguage = language ?? InGameTranslator.LanguageID.English;
        var conversation = new Conversation(new SSOracleBehavior(), ID.Pebbles_White);
        try
        {
            Host.Mod.GetType("Speedrunner.OracleHooks").GetMethod("LoadEventsFromFile").Invoke(null, new object[] { conversation, text == null ? "Missing" : "Rules", null, false, 0 });
        }
        finally
        {
            ModManager.ActiveMods.Remove(mod);
            ModManager.MSC = false;
            RWCustom.Custom.rainWorld.inGameTranslator.currentLanguage = InGameTranslator.LanguageID.English;
        }
        return conversation;
    }

    [Fact]
    public void LoadEventsFromFileReadsEachLineForm()
    {
        // The first line is skipped; '5 : 20 : text' gives wait 5 and linger 20, a bare line is
        // plain text, SPECEVENT names a special event and PEBBLESWAIT pauses 30 frames.
        var events = Loaded("skipped\r\n5 : 20 : Wait and linger\r\nPlain line\r\nSPECEVENT : karma\r\nPEBBLESWAIT : 30").events;
        Assert.Equal(4, events.Count);
        var timed = (TextEvent)events[0];
        Assert.Equal(("Wait and linger", 5, 20), (timed.text, timed.initialWait, timed.textLinger));
        Assert.Equal("Plain line", ((TextEvent)events[1]).text);
        Assert.Equal("karma", ((SpecialEvent)events[2]).eventName);
        Assert.Equal(30, ((SSOracleBehavior.PebblesConversation.PauseAndWaitForStillEvent)events[3]).pauseFrames);

        // Only with MSC may the text sit between the numbers, giving wait 5 and linger 20; without
        // MSC that line becomes TEXT ERROR.
        timed = (TextEvent)Loaded("skipped\r\n5 : Text first : 20", msc: true).events.Single();
        Assert.Equal(("Text first", 5, 20), (timed.text, timed.initialWait, timed.textLinger));
        Assert.Equal("TEXT ERROR", ((TextEvent)Loaded("skipped\r\n5 : Text first : 20").events.Single()).text);
    }

    [Fact]
    public void LoadEventsFromFileFallsBackToEnglish()
    {
        // French still reads text_eng, and a missing file gives no events instead of an error.
        Assert.Equal("Plain line", ((TextEvent)Loaded("skipped\r\nPlain line", language: InGameTranslator.LanguageID.French).events.Single()).text);
        Assert.Empty(Loaded(null).events);
    }

    /// <summary>
    /// Updates the pearl 300 times in a Speedrunner room, held by holder unless it is null, with
    /// the post-credits process upcoming or none.
    /// </summary>
    static PebblesPearl Pearl(Player holder, bool postCredits = false)
    {
        var pearl = new PebblesPearl { room = Host.Player(Host.Speedrunner).room };
        if (holder != null)
        {
            pearl.grabbedBy.Add(new Creature.Grasp(holder));
        }
        pearl.room.game.manager.upcomingProcess = postCredits ? MoreSlugcats.MoreSlugcatsEnums.ProcessID.SpearMasterPostCredits : null;
        for (int i = 0; i < 300; i++)
        {
            pearl.Update(true);
        }
        return pearl;
    }

    [Fact]
    public void PebblesPearlsSignalAndSpillGutsWhenSkippable()
    {
        Host.Setting("skippableEncounter", true);
        var holder = Host.Player(Speedrunner);
        var pearl = Pearl(holder);
        Assert.True(pearl.signalling && pearl.evenUpdate);
        // A held pearl signals and the holder spills guts at marks 0, 4 and 7; Distinct removes
        // repeats across the 300 updates.
        Assert.Equal(new[] { (0f, 0), (1f, 4), (4f, 7) }, holder.spilledGuts.Distinct().OrderBy(g => g.mark));

        holder = Host.Player(Speedrunner);
        // No guts spill with the post-credits process upcoming or with skippableEncounter off,
        // though the pearl still signals.
        Assert.True(Pearl(holder, postCredits: true).signalling);
        Assert.Empty(holder.spilledGuts);
        Host.Setting("skippableEncounter", false);
        Assert.True(Pearl(holder).signalling);
        Assert.Empty(holder.spilledGuts);
        Host.Setting("skippableEncounter", true);

        // A White holder and no holder both leave the pearl silent.
        pearl = Pearl(Host.Player(SlugcatStats.Name.White));
        Assert.False(pearl.signalling);
        Assert.True(pearl.evenUpdate);
        Assert.False(Pearl(null).signalling);
    }

    /// <summary>
    /// A player of the given slugcat bites a neuron of an SS oracle set in a Speedrunner room, with
    /// objectInStomach set first.
    /// </summary>
    static global::Oracle.OracleSwarmer Bitten(SlugcatStats.Name biter, bool eu = true, bool objectInStomach = false)
    {
        var neuron = new global::Oracle.OracleSwarmer { oracle = Oracle(Host.Speedrunner, global::Oracle.OracleID.SS) };
        var player = Host.Player(biter);
        player.objectInStomach = objectInStomach;
        neuron.BitByPlayer(new Creature.Grasp(player), eu);
        return neuron;
    }

    [Fact]
    public void BitingAnSSNeuronGivesTheMark()
    {
        Host.Setting("skippableEncounter", true);
        var neuron = Bitten(Speedrunner);
        // With skippable encounters on, a Speedrunner bite gives the mark, keeps health at 1 and
        // spares the neuron.
        Assert.Equal(global::Oracle.Oracle.Action.General_GiveMark, neuron.oracle.action);
        Assert.Equal(1f, neuron.oracle.health);
        Assert.False(neuron.slatedForDeletetion);

        // An object in the stomach blocks this: no action, health -24, and the neuron is deleted.
        neuron = Bitten(Speedrunner, objectInStomach: true);
        Assert.Null(neuron.oracle.action);
        Assert.Equal(-24f, neuron.oracle.health);
        Assert.True(neuron.slatedForDeletetion);

        neuron = Bitten(SlugcatStats.Name.White, eu: false);
        Assert.Null(neuron.oracle.action);
        // White with eu false gets no mark, health about 0.66, and the neuron is deleted.
        Assert.Equal(0.66f, neuron.oracle.health, 3);
        Assert.True(neuron.slatedForDeletetion);

        Host.Setting("skippableEncounter", false);
        // With the setting off the mark is still given, but health falls to -24 and the neuron is
        // deleted.
        neuron = Bitten(Speedrunner);
        Assert.Equal(global::Oracle.Oracle.Action.General_GiveMark, neuron.oracle.action);
        Assert.Equal(-24f, neuron.oracle.health);
        Assert.True(neuron.slatedForDeletetion);
        Host.Setting("skippableEncounter", true);
    }
}
