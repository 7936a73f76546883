/*
 * Checks how the mod recolours co-op players and reworks the co-op player selector: black bodies
 * per colour mode and per-player box, eye colours from the mod's colour slot, the mod's portrait
 * illustrations, and a selector list one slugcat longer. Colour mode, boxes and player classes are
 * process-wide, so each test sets them back to DEFAULT, all boxes on, or a null class before it
 * ends.
 */
using System.Linq;
using JollyCoop;
using JollyCoop.JollyMenu;
using Menu;
using MonoMod.Cil;
using Mono.Cecil;
using RWCustom;
using UnityEngine;
using Xunit;

public class JollyTests
{
    readonly SlugcatStats.Name Speedrunner = Host.Speedrunner;
    static Options Options => Custom.rainWorld.options;

    /// <summary>
    /// Sets the four per-player boxes in order; all four on is the value the tests leave behind.
    /// </summary>
    static void Boxes(bool p1, bool p2, bool p3, bool p4)
    {
        Host.Setting("invisJollyP1", p1);
        Host.Setting("invisJollyP2", p2);
        Host.Setting("invisJollyP3", p3);
        Host.Setting("invisJollyP4", p4);
    }

    [Fact]
    public void JollyColoursBlackenInvisibleSpeedrunners()
    {
        var classes = new[] { Speedrunner, Speedrunner, SlugcatStats.Name.White, Speedrunner };
        for (int i = 0; i < 4; i++)
        {
            JollyCustom.JollyOptions(i).playerClass = classes[i];
        }
        Boxes(false, true, true, false);
        bool[] Black(Options.JollyColorMode mode)
        {
            Options.jollyColorMode = mode;
            PlayerGraphics.PopulateJollyColorArray(Speedrunner);
            // Only the red channel of each player's first colour is read, so zero red counts as
            // black.
            return PlayerGraphics.jollyColors.Select(c => c[0].r == 0f).ToArray();
        }
        // Players 0, 1 and 3 are the mod's slugcat and only players 1 and 2 have the box on: AUTO
        // blackens players 0 and 1, CUSTOM only player 1, and DEFAULT none, so the box on White
        // player 2 has no effect.
        Assert.Equal(new[] { true, true, false, false }, Black(Options.JollyColorMode.AUTO));
        Assert.Equal(new[] { false, true, false, false }, Black(Options.JollyColorMode.CUSTOM));
        Assert.Equal(new[] { false, false, false, false }, Black(Options.JollyColorMode.DEFAULT));
        Boxes(true, true, true, true);
    }

    static RoomCamera.SpriteLeaser Drawn(Player player)
    {
        var sLeaser = new RoomCamera.SpriteLeaser();
        new PlayerGraphics(player).DrawSprites(sLeaser, new RoomCamera(), 0f, Vector2.zero);
        return sLeaser;
    }

    [Fact]
    public void InvisibleSpeedrunnersAreDrawnBlackButTheirEyes()
    {
        Options.jollyColorMode = Options.JollyColorMode.DEFAULT;
        var sprites = Drawn(Host.Player(Speedrunner)).sprites;
        // In DEFAULT mode the first nine sprites turn black, sprites 7 and 8 are also hidden, and
        // the rest keep full red and stay visible; White's sprites are untouched.
        Assert.True(sprites.Where((s, i) => i < 9).All(s => s.color.r == 0f));
        Assert.True(sprites.Skip(9).All(s => s.color.r == 1f && s.isVisible));
        Assert.False(sprites[7].isVisible || sprites[8].isVisible);
        Assert.True(Drawn(Host.Player(SlugcatStats.Name.White)).sprites.All(s => s.color.r == 1f && s.isVisible));

        Options.jollyColorMode = Options.JollyColorMode.CUSTOM;
        Boxes(true, false, true, true);
        // Player 1's box is off, so in a story it keeps its colour, yet in an arena session the
        // same player is still drawn black.
        Assert.Equal(1f, Drawn(Host.Player(Speedrunner, playerNumber: 1)).sprites[0].color.r);
        Assert.Equal(0f, Drawn(Host.Player(Speedrunner, false, playerNumber: 1)).sprites[0].color.r);
        Boxes(true, true, true, true);
        Options.jollyColorMode = Options.JollyColorMode.DEFAULT;
    }

    [Fact]
    public void CustomEyesFromTheSlugBaseColourSlot()
    {
        var eyes = new Color(1f, 0x20 / 255f, 0x20 / 255f);
        var game = new Color(0.004f, 0.004f, 0.004f);
        Options.jollyColorMode = Options.JollyColorMode.DEFAULT;
        // In DEFAULT the drawn slugcat decides, so the mod's slugcat gets its eyes even as player
        // 2; in AUTO only player 0 gets them, and CUSTOM gives player 0 the plain face colour.
        Assert.Equal(eyes, PlayerGraphics.JollyFaceColorMenu(Speedrunner, Speedrunner, 2));
        Assert.Equal(game, PlayerGraphics.JollyFaceColorMenu(SlugcatStats.Name.White, Speedrunner, 0));
        Options.jollyColorMode = Options.JollyColorMode.AUTO;
        Assert.Equal(eyes, PlayerGraphics.JollyFaceColorMenu(Speedrunner, Speedrunner, 0));
        Assert.Equal(game, PlayerGraphics.JollyFaceColorMenu(Speedrunner, Speedrunner, 1));
        Options.jollyColorMode = Options.JollyColorMode.CUSTOM;
        Assert.Equal(game, PlayerGraphics.JollyFaceColorMenu(Speedrunner, Speedrunner, 0));
        Options.jollyColorMode = Options.JollyColorMode.DEFAULT;
    }

    /// <summary>
    /// The owner menu object is handed back because its subObjects are where the test finds the
    /// portrait illustrations.
    /// </summary>
    static JollyPlayerSelector Selector(out MenuObject owner)
    {
        var dialog = new JollySetupDialog { currentSlugcatPageName = SlugcatStats.Name.White };
        owner = new MenuObject(dialog, null);
        return new JollyPlayerSelector(dialog, owner, Vector2.zero, 0);
    }

    [Fact]
    public void JollyMenuShowsTheSpeedrunnersPortraits()
    {
        Options.jollyColorMode = Options.JollyColorMode.DEFAULT;
        JollyCustom.JollyOptions(0).playerClass = Speedrunner;
        var selector = Selector(out var owner);
        selector.Update();
        // Keys drop everything from the first dash, so jollyicon_body-Speedrunner is found as
        // jollyicon_body; a repeated key would make ToDictionary throw.
        var portraits = owner.subObjects.Cast<MenuIllustration>().ToDictionary(p => p.fileName.Split('-')[0]);
        Assert.False(selector.portrait.sprite.isVisible);
        foreach (var name in new[] { "jollyicon_body", "jollyicon_eyes" })
        {
            Assert.True(portraits[name].sprite.isVisible);
            Assert.Equal(name + "-Speedrunner", portraits[name].sprite.element);
            Assert.NotNull(portraits[name].texture);
        }
        Assert.False(portraits["jollyicon_background"].sprite.isVisible);
        // With a green tint the body portrait stays white and only the eyes portrait takes the
        // face tint.
        selector.bodyTintColor = selector.faceTintColor = new Color(0f, 1f, 0f);
        selector.GrafUpdate(0f);
        Assert.Equal(Color.white, portraits["jollyicon_body"].sprite.color);
        Assert.Equal(selector.faceTintColor, portraits["jollyicon_eyes"].sprite.color);

        JollyCustom.JollyOptions(0).playerClass = SlugcatStats.Name.White;
        selector.Update();
        Assert.True(selector.portrait.sprite.isVisible);
        Assert.True(portraits.Values.All(p => !p.sprite.isVisible));
        JollyCustom.JollyOptions(0).playerClass = null;
    }

    [Fact]
    public void JollySelectorListsTwentyThreeSlugcats()
    {
        var selector = Selector(out _);
        // The 22 game slugcats in their usual order come first, then LoopJet as the 23rd entry.
        Assert.Equal(23, selector.slugcats.Length);
        Assert.Equal(selector.GetAllSlugcats(), selector.slugcats.Take(22));
        Assert.Equal(MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.LoopJet, selector.slugcats[22]);
    }

    [Fact]
    public void JollySelectorHookLogsAMissingPattern()
    {
        // Points an IL context at FadePortraitSprite, which lacks the pattern the private hook
        // searches for; the hook must log its failure and leave the instruction count unchanged.
        var module = ModuleDefinition.ReadModule(typeof(JollyPlayerSelector).Assembly.Location);
        var il = new ILContext(module.GetType("JollyCoop.JollyMenu.JollyPlayerSelector").Methods.Single(m => m.Name == "FadePortraitSprite"));
        var count = il.Instrs.Count;
        var hook = Host.Mod.GetType("Speedrunner.JollySelectMenu").GetMethod("JollyPlayerSelector_ctor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        Assert.Contains("Failed to find 22 slugcat cap IL hook!", Host.Log(() => hook.Invoke(null, new object[] { il })));
        Assert.Equal(count, il.Instrs.Count);
    }
}
