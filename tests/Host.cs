/*
 * Builds one shared game for every test class. The static constructor registers the mod folder as
 * an active mod, loads its one plugin through the chainloader and runs both mod-init passes on a
 * new RainWorld, so the first use of any Host member does all of this. Settings written through
 * Setting stay for the rest of the run, which is why the assembly turns off parallel tests and
 * each test restores what it changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using RWCustom;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the mod as example/ does, once a process, and plays the host's part for the tests.
static class Host
{
    public static readonly string ModFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "src", "mod_contents"));
    public static readonly SlugcatStats.Name Speedrunner = new SlugcatStats.Name("Speedrunner");
    public static readonly Assembly Mod;

    static Host()
    {
        ModManager.ActiveMods.Add(ModManager.Mod.Load(ModFolder));
        // Single throws unless the plugins folder yields exactly one plugin; its assembly lets
        // tests reach the mod's non-public types by reflection.
        Mod = Chainloader.LoadPlugins(Path.Combine(ModFolder, "plugins")).Single().GetType().Assembly;
        Custom.rainWorld = new RainWorld();
        Custom.rainWorld.OnModsInit();
        Custom.rainWorld.PostModsInit();
    }

    public static OptionInterface Options => MachineConnector.GetRegisteredOI("belvilor.thespeedrunner");

    public static Configurable<T> Setting<T>(string key, T value)
    {
        var setting = (Configurable<T>)Options.config.configurables.Single(c => c.key == key);
        setting.Value = value;
        return setting;
    }

    public static Player Player(SlugcatStats.Name slugcat, bool story = true, string room = "SU_C04", int playerNumber = 0)
    {
        var game = new RainWorldGame();
        _ = story ? new StoryGameSession(slugcat, game) : (GameSession)new ArenaGameSession(game);
        return new Player(slugcat, new Room(new World(game, "SU"), room), playerNumber);
    }

    public static string Log(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
