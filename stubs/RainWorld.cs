// Stand-in for Rain World (its Assembly-CSharp, with Futile, Remix and Jolly Co-op): the game's classes that the mod
// reads, writes and hooks. A hooked method's own body is plain: what the mod's hook needs to meet, no game physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Menu.Remix.MixedUI;
using Menu.Remix.MixedUI.ValueTypes;
using MonoMod.RuntimeDetour;
using Newtonsoft.Json.Linq;
using RWCustom;
using UnityEngine;

public class ExtEnum<T>
{
    public readonly string value;

    /// <summary>
    /// register is ignored and no Index or list of values is kept, unlike the game's ExtEnum, which
    /// adds a registered value to its type's values.
    /// </summary>
    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
    }

    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a?.value == b?.value;

    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);

    public override bool Equals(object obj) => obj is ExtEnum<T> other && other.value == value;

    public override int GetHashCode() => value.GetHashCode();
}

public class RainWorld
{
    public Options options = new Options();
    public InGameTranslator inGameTranslator = new InGameTranslator();

    public void OnModsInit() => Hook.On<On.RainWorld.orig_OnModsInit>(self => { })(this);

    public void PostModsInit() => Hook.On<On.RainWorld.orig_PostModsInit>(self => { })(this);
}

public class Options
{
    public JollyColorMode jollyColorMode = JollyColorMode.DEFAULT;
    public JollyCoop.JollyPlayerOptions[] jollyPlayerOptionsArray = Enumerable.Range(0, 4).Select(i => new JollyCoop.JollyPlayerOptions()).ToArray();

    public class JollyColorMode : ExtEnum<JollyColorMode>
    {
        public static readonly JollyColorMode DEFAULT = new JollyColorMode("DEFAULT", true);
        public static readonly JollyColorMode AUTO = new JollyColorMode("AUTO", true);
        public static readonly JollyColorMode CUSTOM = new JollyColorMode("CUSTOM", true);

        public JollyColorMode(string value, bool register = false) : base(value, register)
        {
        }
    }
}

public static class ModManager
{
    public static List<Mod> ActiveMods = new List<Mod>();
    public static bool MSC;

    public class Mod
    {
        public string id, path;

        // The mod in a folder, as its modinfo.json names it.
        public static Mod Load(string path)
        {
            var info = JObject.Parse(File.ReadAllText(Path.Combine(path, "modinfo.json")));
            return new Mod { id = (string)info["id"], path = Path.GetFullPath(path) };
        }
    }
}

public static class AssetManager
{
    // An active mod's file first, else the game's own.
    public static string ResolveFilePath(string path)
    {
        foreach (var mod in ModManager.ActiveMods)
        {
            var modPath = Path.Combine(mod.path, path);
            if (File.Exists(modPath))
            {
                return modPath;
            }
        }
        return Path.GetFullPath(path);
    }
}

public class InGameTranslator
{
    public LanguageID currentLanguage = LanguageID.English;

    public string SpecificTextFolderDirectory(LanguageID id) => "text" + Path.DirectorySeparatorChar + "text_" + id.value.Substring(0, 3).ToLowerInvariant();

    public class LanguageID : ExtEnum<LanguageID>
    {
        public static readonly LanguageID English = new LanguageID("English", true);
        public static readonly LanguageID French = new LanguageID("French", true);

        public LanguageID(string value, bool register = false) : base(value, register)
        {
        }
    }
}

public static class LocalizationTranslator
{
    public static string[] ConsolidateLineInstructions(string line) => Regex.Split(line, " : ");
}

public static class MachineConnector
{
    static readonly Dictionary<string, OptionInterface> registered = new Dictionary<string, OptionInterface>();

    public static bool SetRegisteredOI(string modID, OptionInterface oi)
    {
        registered[modID] = oi;
        return true;
    }

    public static OptionInterface GetRegisteredOI(string modID) => registered.TryGetValue(modID, out var oi) ? oi : null;
}

public class OptionInterface
{
    public ConfigHolder config = new ConfigHolder();
    public OpTab[] Tabs;

    public virtual void Initialize()
    {
    }

    public class ConfigHolder
    {
        public readonly List<ConfigurableBase> configurables = new List<ConfigurableBase>();

        public Configurable<T> Bind<T>(string key, T defaultValue, ConfigurableInfo info = null)
        {
            var configurable = new Configurable<T> { key = key, Value = defaultValue, info = info ?? new ConfigurableInfo("") };
            configurables.Add(configurable);
            return configurable;
        }
    }
}

public abstract class ConfigurableBase
{
    public string key;
    public ConfigurableInfo info;

    public abstract object BoxedValue { get; }
}

public class Configurable<T> : ConfigurableBase
{
    public T Value;

    public override object BoxedValue => Value;
}

public class ConfigurableInfo
{
    public readonly string description;
    public readonly object[] Tags;

    /// <summary>
    /// acceptable and autoTab are dropped, so no range or list of allowed values limits a setting
    /// here, unlike the game's ConfigurableInfo, which keeps acceptable.
    /// </summary>
    public ConfigurableInfo(string description, object acceptable = null, string autoTab = "", params object[] tags)
    {
        this.description = description;
        Tags = tags;
    }
}

public enum FLabelAlignment
{
    Center,
}

public class FSprite
{
    public Color color = Color.white;
    public bool isVisible = true;
    public string element;

    public void SetElementByName(string elementName) => element = elementName;
}

public class ProcessManager
{
    public ProcessID upcomingProcess;

    public class ProcessID : ExtEnum<ProcessID>
    {
        public ProcessID(string value, bool register = false) : base(value, register)
        {
        }
    }
}

public class SlugcatStats
{
    /// <summary>
    /// Every slugcat gets the meter 7, 4 here, where the game gives each slugcat its own food
    /// meter.
    /// </summary>
    public static IntVector2 SlugcatFoodMeter(Name slugcat) => Hook.On<On.SlugcatStats.orig_SlugcatFoodMeter>(s => new IntVector2(7, 4))(slugcat);

    public class Name : ExtEnum<Name>
    {
        public static readonly Name White = new Name("White", true);
        public static readonly Name Yellow = new Name("Yellow", true);

        public Name(string value, bool register = false) : base(value, register)
        {
        }
    }
}

public class RainWorldGame
{
    public GameSession session;
    public ProcessManager manager = new ProcessManager();
    public SetupValues setupValues = new SetupValues();
    public List<AbstractCreature> Players = new List<AbstractCreature>();

    public SlugcatStats.Name StoryCharacter => GetStorySession?.saveStateNumber;
    public StoryGameSession GetStorySession => session as StoryGameSession;

    public class SetupValues
    {
        public int cycleTimeMin = 400, cycleTimeMax = 800;
    }
}

public class GameSession
{
    public RainWorldGame game;

    public GameSession(RainWorldGame game)
    {
        this.game = game;
        game.session = this;
    }
}

public class ArenaGameSession : GameSession
{
    public ArenaGameSession(RainWorldGame game) : base(game)
    {
    }
}

public class StoryGameSession : GameSession
{
    public SlugcatStats.Name saveStateNumber;
    public SaveState saveState;

    public StoryGameSession(SlugcatStats.Name saveStateNumber, RainWorldGame game) : base(game)
    {
        this.saveStateNumber = saveStateNumber;
        saveState = new SaveState(saveStateNumber);
    }

    public int slugPupMaxCount => Hook.Detoured<Func<StoryGameSession, int>>(MethodBase.GetCurrentMethod(), self => 1)(this);
}

public class SaveState
{
    public SlugcatStats.Name saveStateNumber;
    public MiscWorldSaveData miscWorldSaveData = new MiscWorldSaveData();
    public DeathPersistentSaveData deathPersistentSaveData = new DeathPersistentSaveData();

    public SaveState(SlugcatStats.Name saveStateNumber)
    {
        this.saveStateNumber = saveStateNumber;
    }
}

public class MiscWorldSaveData
{
    public int SSaiConversationsHad;
    public SLOrcacleState SLOracleState = new SLOrcacleState();
}

public class SLOrcacleState
{
    public int neuronsLeft = 5;
}

public class DeathPersistentSaveData
{
    public bool CanUseUnlockedGates(SlugcatStats.Name slugcat)
        => Hook.On<On.DeathPersistentSaveData.orig_CanUseUnlockedGates>((self, s) => s == SlugcatStats.Name.Yellow)(this, slugcat);
}

public class World
{
    public RainWorldGame game;
    public Region region;

    public World(RainWorldGame game, string regionName)
    {
        this.game = game;
        region = new Region { name = regionName };
    }
}

public class Region
{
    public string name;
}

public class AbstractRoom
{
    public string name;
}

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;

    public Room(World world, string name)
    {
        this.world = world;
        game = world.game;
        abstractRoom = new AbstractRoom { name = name };
    }
}

public class RainCycle
{
    public int cycleLength;

    public RainCycle(World world, float minutes)
        => Hook.On<On.RainCycle.orig_ctor>((self, w, m) => self.cycleLength = (int)(m * 40f * 60f))(this, world, minutes);
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool evenUpdate, slatedForDeletetion;

    public virtual void Update(bool eu) => evenUpdate = eu;

    public void Destroy() => slatedForDeletetion = true;
}

public class RegionGate : UpdatableAndDeletable
{
    public bool customOEGateRequirements() => Hook.On<On.RegionGate.orig_customOEGateRequirements>(self => false)(this);
}

public class RoomSpecificScript
{
    public class SU_A43SuperJumpOnly : UpdatableAndDeletable
    {
        public override void Update(bool eu) => Hook.On<On.RoomSpecificScript.SU_A43SuperJumpOnly.orig_Update>((self, e) => self.evenUpdate = e)(this, eu);
    }
}

public class BodyChunk
{
    public Vector2 vel;
    public bool collideWithTerrain = true, collideWithObjects = true;
}

public class PhysicalObject : UpdatableAndDeletable
{
    public BodyChunk[] bodyChunks = { new BodyChunk(), new BodyChunk() };
    public BodyChunkConnection[] bodyChunkConnections = { new BodyChunkConnection { distance = 17f } };
    public List<Creature.Grasp> grabbedBy = new List<Creature.Grasp>();

    public class BodyChunkConnection
    {
        public float distance;
    }
}

public class Creature : PhysicalObject
{
    public bool dead;

    public BodyChunk mainBodyChunk => bodyChunks[0];

    public void Die() => dead = true;

    public class Grasp
    {
        public Creature grabber;

        public Grasp(Creature grabber)
        {
            this.grabber = grabber;
        }
    }
}

public class CreatureTemplate
{
}

public struct WorldCoordinate
{
}

public struct EntityID
{
    public int spawner;
}

public class AbstractCreature
{
    public World world;
    public Creature realizedCreature;
    public EntityID ID;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
    {
        this.world = world;
        this.realizedCreature = realizedCreature;
        this.ID = ID;
    }

    // Realizes the creature as a player of the story's slugcat, not yet placed in a room.
    public void Realize() => Hook.On<On.AbstractCreature.orig_Realize>(self => self.realizedCreature = new Player(self.world.game.StoryCharacter, null))(this);

    public void Die() => realizedCreature?.Die();
}

public class PlayerState
{
    public int playerNumber, deathCount, foodInStomach;
    public bool alive = true;

    public PlayerState(int playerNumber)
    {
        this.playerNumber = playerNumber;
    }

    public void Copy(PlayerState copyFrom) => Hook.On<On.PlayerState.orig_Copy>((self, from) =>
    {
        self.alive = from.alive;
        self.deathCount = from.deathCount;
    })(this, copyFrom);
}

public class Player : Creature
{
    public SlugcatStats.Name SlugCatClass;
    public PlayerState playerState;
    public InputPackage[] input = new InputPackage[10];
    public BodyModeIndex bodyMode = BodyModeIndex.Default;
    public AnimationIndex animation;
    public float jumpBoost;
    public float[] dynamicRunSpeed = new float[2];
    public bool objectInStomach;
    public List<Quaternion> quaternions = new List<Quaternion>();
    public List<(float amount, int mark)> spilledGuts = new List<(float amount, int mark)>();

    public Player(SlugcatStats.Name slugcat, Room room, int playerNumber = 0)
    {
        SlugCatClass = slugcat;
        this.room = room;
        playerState = new PlayerState(playerNumber);
    }

    public void Jump() => Hook.On<On.Player.orig_Jump>(self => self.jumpBoost = 6f)(this);

    public void UpdateBodyMode() => Hook.On<On.Player.orig_UpdateBodyMode>(self => self.dynamicRunSpeed[0] = self.dynamicRunSpeed[1] = 4.2f)(this);

    public void AddFood(int add) => Hook.On<On.Player.orig_AddFood>((self, a) => self.playerState.foodInStomach += a)(this, add);

    public override void Update(bool eu) => Hook.On<On.Player.orig_Update>((self, e) => self.evenUpdate = e)(this, eu);

    public void AddQuarternion(Quaternion quaternion) => quaternions.Add(quaternion);

    public void SpillGuts(float amount, int mark) => spilledGuts.Add((amount, mark));

    public struct InputPackage
    {
        public int y;
    }

    public class BodyModeIndex : ExtEnum<BodyModeIndex>
    {
        public static readonly BodyModeIndex Default = new BodyModeIndex("Default", true);
        public static readonly BodyModeIndex Crawl = new BodyModeIndex("Crawl", true);
        public static readonly BodyModeIndex Swimming = new BodyModeIndex("Swimming", true);

        public BodyModeIndex(string value, bool register = false) : base(value, register)
        {
        }
    }

    public class AnimationIndex : ExtEnum<AnimationIndex>
    {
        public static readonly AnimationIndex Flip = new AnimationIndex("Flip", true);

        public AnimationIndex(string value, bool register = false) : base(value, register)
        {
        }
    }
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public FSprite[] sprites = Enumerable.Range(0, 13).Select(i => new FSprite()).ToArray();
    }
}

public class PlayerGraphics
{
    public static Color[][] jollyColors;
    public Player player;

    public PlayerGraphics(Player player)
    {
        this.player = player;
    }

    public static void PopulateJollyColorArray(SlugcatStats.Name reference) => Hook.On<On.PlayerGraphics.orig_PopulateJollyColorArray>(
        r => jollyColors = Enumerable.Range(0, 4).Select(i => new[] { Color.white, Color.black }).ToArray())(reference);

    /// <summary>
    /// This is always white and has no hook here; the game's body color depends on the slugcat and
    /// the Jolly color mode.
    /// </summary>
    public static Color JollyBodyColorMenu(SlugcatStats.Name slugName, SlugcatStats.Name reference) => Color.white;

    public static Color JollyFaceColorMenu(SlugcatStats.Name slugName, SlugcatStats.Name reference, int playerNumber)
        => Hook.On<On.PlayerGraphics.orig_JollyFaceColorMenu>((s, r, n) => new Color(0.004f, 0.004f, 0.004f))(slugName, reference, playerNumber);

    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        => Hook.On<On.PlayerGraphics.orig_DrawSprites>((self, s, r, t, c) => { })(this, sLeaser, rCam, timeStacker, camPos);
}

public class PebblesPearl : PhysicalObject
{
    public int spearmasterMessage;
    public bool signalling;

    public void InitiateSignal() => signalling = true;

    public override void Update(bool eu) => Hook.On<On.PebblesPearl.orig_Update>((self, e) => self.evenUpdate = e)(this, eu);
}

public class Conversation
{
    public ID id;
    public IOwnAConversation interfaceOwner;
    public List<DialogueEvent> events = new List<DialogueEvent>();

    public Conversation(IOwnAConversation interfaceOwner, ID id)
    {
        this.interfaceOwner = interfaceOwner;
        this.id = id;
    }

    // The game's text is English here, so a line translates to itself.
    public string Translate(string s) => s;

    public interface IOwnAConversation
    {
        RainWorld rainWorld { get; }
    }

    public class ID : ExtEnum<ID>
    {
        public static readonly ID Pebbles_White = new ID("Pebbles_White", true);
        public static readonly ID MoonFirstPostMarkConversation = new ID("MoonFirstPostMarkConversation", true);

        public ID(string value, bool register = false) : base(value, register)
        {
        }
    }

    public class DialogueEvent
    {
        public int initialWait;

        public DialogueEvent(Conversation owner, int initialWait)
        {
            this.initialWait = initialWait;
        }
    }

    public class TextEvent : DialogueEvent
    {
        public string text;
        public int textLinger;

        public TextEvent(Conversation owner, int initialWait, string text, int textLinger) : base(owner, initialWait)
        {
            this.text = text;
            this.textLinger = textLinger;
        }
    }

    public class SpecialEvent : DialogueEvent
    {
        public string eventName;

        public SpecialEvent(Conversation owner, int initialWait, string eventName) : base(owner, initialWait)
        {
            this.eventName = eventName;
        }
    }
}

public class OracleBehavior : Conversation.IOwnAConversation
{
    public Oracle.Oracle oracle;

    public RainWorld rainWorld => Custom.rainWorld;
}

public class SSOracleBehavior : OracleBehavior
{
    public class PebblesConversation : Conversation
    {
        public SSOracleBehavior owner;

        public PebblesConversation(SSOracleBehavior owner, ID id) : base(owner, id)
        {
            this.owner = owner;
            AddEvents();
        }

        public void AddEvents() => Hook.On<On.SSOracleBehavior.PebblesConversation.orig_AddEvents>(
            self => self.events.Add(new TextEvent(self, 0, self.Translate("Hello, little creature."), 0)))(this);

        public class PauseAndWaitForStillEvent : DialogueEvent
        {
            public int pauseFrames;

            public PauseAndWaitForStillEvent(Conversation owner, SSOracleBehavior convBehav, int pauseFrames) : base(owner, 0)
            {
                this.pauseFrames = pauseFrames;
            }
        }
    }
}

public class SLOracleBehaviorHasMark : OracleBehavior
{
    public class MoonConversation : Conversation
    {
        public SLOracleBehaviorHasMark myBehavior;
        public SlugcatStats.Name currentSaveFile;

        public MoonConversation(ID id, SLOracleBehaviorHasMark myBehavior) : base(myBehavior, id)
        {
            this.myBehavior = myBehavior;
            currentSaveFile = myBehavior.oracle.room.game.GetStorySession?.saveStateNumber;
            AddEvents();
        }

        public SLOrcacleState State => myBehavior.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SLOracleState;

        public void AddEvents() => Hook.On<On.SLOracleBehaviorHasMark.MoonConversation.orig_AddEvents>(
            self => self.events.Add(new TextEvent(self, 0, self.Translate("Hello, little creature."), 0)))(this);

        public void PearlIntro() => Hook.On<On.SLOracleBehaviorHasMark.MoonConversation.orig_PearlIntro>(
            self => self.events.Add(new TextEvent(self, 0, self.Translate("Oh, a pearl. Let me read it."), 10)))(this);
    }
}

namespace Oracle
{
    public class Oracle : PhysicalObject
    {
        public OracleID ID;
        public float health = 1f;
        public Action action;

        public void NewAction(Action nextAction) => action = nextAction;

        public class Action : ExtEnum<Action>
        {
            public static readonly Action General_GiveMark = new Action("General_GiveMark", true);

            public Action(string value, bool register = false) : base(value, register)
            {
            }
        }
    }

    public class OracleID : ExtEnum<OracleID>
    {
        public static readonly OracleID SS = new OracleID("SS", true);

        public OracleID(string value, bool register = false) : base(value, register)
        {
        }
    }

    public class OracleSwarmer : PhysicalObject
    {
        public Oracle oracle;

        public void BitByPlayer(Creature.Grasp grasp, bool eu) => Hook.On<On.Oracle.OracleSwarmer.orig_BitByPlayer>((self, g, e) => self.Destroy())(this, grasp, eu);
    }
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Custom
    {
        public static RainWorld rainWorld;
    }
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class ProcessID
        {
            public static readonly ProcessManager.ProcessID SpearMasterPostCredits = new ProcessManager.ProcessID("SpearMasterPostCredits", true);
        }

        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name LoopJet = new SlugcatStats.Name("LoopJet", true);
        }
    }
}

namespace Menu
{
    public class Menu
    {
    }

    public class MenuObject
    {
        public MenuObject owner;
        public List<MenuObject> subObjects = new List<MenuObject>();

        public MenuObject(Menu menu, MenuObject owner)
        {
            this.owner = owner;
        }
    }

    public class PositionedMenuObject : MenuObject
    {
        public Vector2 pos;

        public PositionedMenuObject(Menu menu, MenuObject owner, Vector2 pos) : base(menu, owner)
        {
            this.pos = pos;
        }
    }

    public class MenuIllustration : PositionedMenuObject
    {
        public string fileName;
        public FSprite sprite = new FSprite();
        public byte[] texture;

        public MenuIllustration(Menu menu, MenuObject owner, string folderName, string fileName, Vector2 pos, bool crispPixels, bool anchorCenter) : base(menu, owner, pos)
        {
            this.fileName = fileName;
            sprite.SetElementByName(fileName);
        }

        /// <summary>
        /// texture only holds the raw PNG bytes here; the game loads the image into a texture and
        /// atlas that the sprite then uses.
        /// </summary>
        public void LoadFile() => texture = File.ReadAllBytes(AssetManager.ResolveFilePath("illustrations" + Path.DirectorySeparatorChar + fileName + ".png"));
    }
}

namespace Menu.Remix.MixedUI
{
    public class UIelement
    {
        public string description = "";
        public Vector2 pos;
    }

    public class OpTab
    {
        public readonly string name;
        public readonly List<UIelement> items = new List<UIelement>();

        public OpTab(OptionInterface owner, string name = "")
        {
            this.name = name;
        }

        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class OpLabel : UIelement
    {
        public string text;

        public OpLabel(Vector2 pos, Vector2 size, string text = "TEXT", FLabelAlignment alignment = FLabelAlignment.Center, bool bigText = false)
        {
            this.pos = pos;
            this.text = text;
        }

        /// <summary>
        /// posX and posY are ignored, so such a label stays at (0, 0), unlike the game's OpLabel,
        /// which is placed at them.
        /// </summary>
        public OpLabel(float posX, float posY, string text = "TEXT")
        {
            this.text = text;
        }
    }

    public class OpCheckBox : UIconfig
    {
        public OpCheckBox(Configurable<bool> config, Vector2 pos) : base(config)
        {
            this.pos = pos;
        }
    }

    public class OpKeyBinder : UIconfig
    {
        public OpKeyBinder(Configurable<KeyCode> config, Vector2 pos, Vector2 size, bool collisionCheck = true, BindController controllerNo = BindController.AnyController) : base(config)
        {
            this.pos = pos;
        }

        public enum BindController
        {
            AnyController,
        }
    }
}

namespace Menu.Remix.MixedUI.ValueTypes
{
    public class UIconfig : UIelement
    {
        public readonly ConfigurableBase cfgEntry;

        public UIconfig(ConfigurableBase cfgEntry)
        {
            this.cfgEntry = cfgEntry;
        }
    }
}

namespace JollyCoop
{
    public class JollyPlayerOptions
    {
        public SlugcatStats.Name playerClass;
    }

    public static class JollyCustom
    {
        public static JollyPlayerOptions JollyOptions(int playerNumber) => Custom.rainWorld.options.jollyPlayerOptionsArray[playerNumber];

        public static SlugcatStats.Name SlugClassMenu(int playerNumber, SlugcatStats.Name fallBack) => JollyOptions(playerNumber).playerClass ?? fallBack;
    }
}

namespace JollyCoop.JollyMenu
{
    public class JollySetupDialog : global::Menu.Menu
    {
        public SlugcatStats.Name currentSlugcatPageName;

        public global::Options Options => Custom.rainWorld.options;
    }

    public class JollyPlayerSelector : global::Menu.PositionedMenuObject
    {
        public int index;
        public JollySetupDialog dialog;
        public global::Menu.MenuIllustration portrait;
        public SlugcatStats.Name[] slugcats;
        public Color bodyTintColor = Color.white, faceTintColor = Color.black;

        public JollyPlayerSelector(JollySetupDialog menu, global::Menu.MenuObject owner, Vector2 pos, int index) : base(menu, owner, pos)
        {
            dialog = menu;
            this.index = index;
            portrait = new global::Menu.MenuIllustration(menu, this, "", "MultiplayerPortrait" + index + "1", pos, true, true);
            (IL.JollyCoop.JollyMenu.JollyPlayerSelector.Body ?? (self => self.Construct()))(this);
        }

        // The rest of the constructor's body, the IL that IL.JollyCoop.JollyMenu.JollyPlayerSelector.ctor edits.
        void Construct()
        {
            slugcats = new SlugcatStats.Name[22];
            GetAllSlugcats().CopyTo(0, slugcats, 0, 22);
        }

        // The game's 22 menu slugcats.
        public List<SlugcatStats.Name> GetAllSlugcats() => Enumerable.Range(1, 22).Select(i => new SlugcatStats.Name("Slugcat" + i)).ToList();

        public JollyPlayerOptions JollyOptions(int playerNumber) => JollyCustom.JollyOptions(playerNumber);

        public Color FadePortraitSprite(Color color, float timeStacker) => color;

        public void Update() => Hook.On<On.JollyCoop.JollyMenu.JollyPlayerSelector.orig_Update>(self => { })(this);

        public void GrafUpdate(float timeStacker) => Hook.On<On.JollyCoop.JollyMenu.JollyPlayerSelector.orig_GrafUpdate>((self, t) => { })(this, timeStacker);
    }
}
