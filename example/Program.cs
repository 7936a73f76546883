// The host's part: loads the mod folder as Rain World and BepInEx would, opens its Remix page, and plays a first
// frame of a story session as the Speedrunner.
using System;
using System.IO;
using BepInEx.Bootstrap;
using Menu.Remix.MixedUI;
using Menu.Remix.MixedUI.ValueTypes;
using RWCustom;

// With no argument the mod folder is src/mod_contents, relative to the working directory.
var modFolder = args.Length > 0 ? args[0] : Path.Combine("src", "mod_contents");
// The mod joins ModManager.ActiveMods before any plugin is loaded, so AssetManager.ResolveFilePath
// finds the mod's files before the game's own.
ModManager.ActiveMods.Add(ModManager.Mod.Load(modFolder));
Chainloader.LoadPlugins(Path.Combine(modFolder, "plugins"));
// Custom.rainWorld must be set before JollyCustom or an oracle's rainWorld property is read.
var rainWorld = Custom.rainWorld = new RainWorld();
rainWorld.OnModsInit();
rainWorld.PostModsInit();

var options = MachineConnector.GetRegisteredOI("belvilor.thespeedrunner");
options.Initialize();
foreach (var tab in options.Tabs)
{
    Console.WriteLine($"Remix page '{tab.name}':");
    foreach (var item in tab.items)
    {
        // OpKeyBinder is also a UIconfig, so its case has to come before the UIconfig one, or key
        // binders would print as check boxes.
        Console.WriteLine($"{item.pos.y,4} " + item switch
        {
            OpLabel label => $"  label      {label.text}",
            OpKeyBinder binder => $"  key binder {binder.cfgEntry.key} = {binder.cfgEntry.BoxedValue}",
            UIconfig box => $"  check box  {box.cfgEntry.key} = {box.cfgEntry.BoxedValue}",
            _ => $"  {item}",
        });
    }
}

var speedrunner = new SlugcatStats.Name("Speedrunner");
var game = new RainWorldGame();
new StoryGameSession(speedrunner, game);
var world = new World(game, "SU");
var player = new Player(speedrunner, new Room(world, "SU_C04"));
game.Players.Add(new AbstractCreature(world, new CreatureTemplate(), player, new WorldCoordinate(), new EntityID { spawner = -1 }));
player.Jump();
player.UpdateBodyMode();
player.Update(true);
var food = SlugcatStats.SlugcatFoodMeter(speedrunner);
var cycle = new RainCycle(world, 10f);
Console.WriteLine($"The Speedrunner jumps with boost {player.jumpBoost} (the game's is 6) and runs at {player.dynamicRunSpeed[0]} and {player.dynamicRunSpeed[1]} (the game's 4.2).");
// cycleLength is minutes times 2400 (40 times 60), so the unhooked 10 minutes give 24000 frames
// and print 10.0.
Console.WriteLine($"Food meter: {food.x}, {food.y} to sleep. Cycle: {cycle.cycleLength / 2400f:F1} minutes.");
