/*
 * BepInEx entry point for the mod: on enable it hooks mod initialization, which registers the
 * options menu and every gameplay hook, and post-init, which records whether another mod is
 * active. The hooks add SlugBase-driven jump and movement boosts for the speedcat, stronger
 * swimming, black jolly colours for chosen players, and a one-cycle mode that changes food meter,
 * rain timer, food gain and gate access. Most behaviour depends both on SlugBase features of the
 * character and on ConfigMenu values read at call time.
 */
using BepInEx;
using BepInEx.Logging;
using JollyCoop;
using Menu;
using MonoMod.RuntimeDetour;
using MoreSlugcats;
using RWCustom;
using SlugBase.Features;
using System;
using System.Linq;
using UnityEngine;
using static Speedrunner.ExtensionMethods;
using Random = UnityEngine.Random;
using static MachineConnector;

namespace Speedrunner;

/// <summary>
/// Registers the plugin with BepInEx under the id, name and version constants below.
/// </summary>
[BepInPlugin(MOD_ID, MOD_NAME, MOD_VERSION)]
internal class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Character name compared against save slots and jolly player classes throughout the hooks.
    /// </summary>
    public static SlugcatStats.Name speedrunnerName = new SlugcatStats.Name("Speedrunner");

    /// <summary>
    /// SlugBase features read per player or character; TryGet fails when the character does not
    /// define the key, so each hook then skips its change.
    /// </summary>
    static readonly PlayerFeature<float> SuperJump = SlugBase.Features.FeatureTypes.PlayerFloat("speedrunner/super_jump");
    static readonly PlayerFeature<float> FastMoveCrawl = SlugBase.Features.FeatureTypes.PlayerFloat("speedrunner/fast_move_crawl");
    static readonly PlayerFeature<float> FastMoveDefault = SlugBase.Features.FeatureTypes.PlayerFloat("speedrunner/fast_move_default");
    static readonly PlayerFeature<bool> OnlyOneCycle = SlugBase.Features.FeatureTypes.PlayerBool("speedrunner/only_one_cycle");

    public static BepInEx.Logging.ManualLogSource Logger;
    public const string MOD_ID = "belvilor.thespeedrunner";
    public const string MOD_NAME = "The Speedrunner";
    public const string MOD_VERSION = "0.1.4";

    /// <summary>
    /// Set once in post-init; true when the mod with id "nacu.pupsforeveryone" is active.
    /// </summary>
    internal static bool ModEnabled_PupsForEveryone;


    public void OnEnable()
    {
        Plugin.Logger = base.Logger;
        // Resources and hooks load through LoadResources when RainWorld runs OnModsInit.
        On.RainWorld.OnModsInit += Extras.WrapInit(LoadResources);
        On.RainWorld.PostModsInit += RainWorld_PostModsInit;
    }

    private static bool isPostInit;
    private void RainWorld_PostModsInit(On.RainWorld.orig_PostModsInit orig, RainWorld self)
    {
        orig(self);
        try
        {
            // PostModsInit can run more than once, so the flag keeps the mod check to the first
            // call.
            if (isPostInit)
                return;
            isPostInit = true;

			ModEnabled_PupsForEveryone = ModManager.ActiveMods.Any(mod => mod.id == "nacu.pupsforeveryone");
		}
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private void LoadResources(RainWorld rainWorld)
    {
        try
        {
            // Registers the options interface first; an exception in any later line stops the
            // remaining hooks from being added, and is logged to both the BepInEx and Unity logs.
            MachineConnector.SetRegisteredOI(MOD_ID, ConfigMenu.instance);
            On.Player.Jump += Player_Jump;

            On.Player.UpdateBodyMode += FastMoving;
            On.PlayerGraphics.PopulateJollyColorArray += JollyInvisible;
            On.SlugcatStats.SlugcatFoodMeter += OneCycleFoodMeter;
            On.RainCycle.ctor += OneCycleRainCycle;
            On.Player.AddFood += OneCycleAddFood;
            On.DeathPersistentSaveData.CanUseUnlockedGates += DeathPersistentSaveData_CanUseUnlockedGates;
            OracleHooks.Apply();
            PlayerHooks.Apply();
            JollySelectMenu.Apply();
            
        }    
        catch (Exception ex)
        {
            Logger.LogError(ex);
            Debug.LogException(ex);
        }
    }

    private void Player_Jump(On.Player.orig_Jump orig, Player self)
    {
        orig(self);
        // Scales the jump boost the original jump set, e.g. a feature value of 0.5 makes it 1.5
        // times larger.
        if (SuperJump.TryGet(self, out float jumph))
            self.jumpBoost *= 1.0f + jumph;
    }

    void FastMoving(On.Player.orig_UpdateBodyMode orig, Player self)
    {
        orig(self);
        // The three modes are an else-if chain, so at most one boost applies per update.
        if (self.IsSpeedcat())
        {
            if (FastMoveDefault.TryGet(self, out float fastMoveDefault) && self.bodyMode == Player.BodyModeIndex.Default)
            {
                self.dynamicRunSpeed[0] += fastMoveDefault;
                self.dynamicRunSpeed[1] += fastMoveDefault;
                // A flip in default mode also gets half the run bonus added to jumpBoost.
                if (self.animation == Player.AnimationIndex.Flip)
                    self.jumpBoost += fastMoveDefault / 2f;
            }
            else if (FastMoveCrawl.TryGet(self, out float fastMoveCrawl) && self.bodyMode == Player.BodyModeIndex.Crawl)
            {
                self.dynamicRunSpeed[0] += fastMoveCrawl;
                self.dynamicRunSpeed[1] += fastMoveCrawl;
            }
            else if (self.bodyMode == Player.BodyModeIndex.Swimming)
            {
                // Room SB_L01 gets normal swimming; elsewhere run speed [0] is multiplied by 11
                // while [1] has 11 added.
                if (self.room?.abstractRoom.name != "SB_L01")
                {
                    self.dynamicRunSpeed[0] *= 11;
                    self.dynamicRunSpeed[1] += 11;

                    if (self.input[0].y != 0)
                    {
                        foreach (var bodyChunk in self.bodyChunks)
                        {
                            // Vertical speed is scaled by 6, then its sign follows the input: up
                            // forces it positive, and down turns upward motion negative, e.g. 2
                            // becomes 12 then -12.
                            bodyChunk.vel.y *= 6;

                            if (self.input[0].y > 0)
                                bodyChunk.vel.y = Mathf.Abs(bodyChunk.vel.y);
                            else if (self.input[0].y < 0 && bodyChunk.vel.y > 0)
                                bodyChunk.vel.y *= -1;
                        }
                    }
                }
            }
        }
    }

    private void JollyInvisible(On.PlayerGraphics.orig_PopulateJollyColorArray orig, SlugcatStats.Name slugName)
    {
        orig(slugName);
        SetInvisJolly();
    }

    public void SetInvisJolly()
    {
        // Nothing changes in DEFAULT colour mode; in other modes the array filled by the original
        // is edited afterwards.
        bool jollyVisible = Custom.rainWorld.options.jollyColorMode == Options.JollyColorMode.DEFAULT;
        if (jollyVisible) return;

        for (int i = 0; i < 4; i++)
        {

            if (JollyCustom.JollyOptions(i).playerClass == speedrunnerName)
            {
                if (i == 0)
                {
                    // Player 1 turns black in AUTO mode or when its option is on; players 2 to 4
                    // need their own option, and continue skips the recolour.
                    if (Custom.rainWorld.options.jollyColorMode == Options.JollyColorMode.AUTO || ConfigMenu.invisJollyP1.Value)
                    {
                        PlayerGraphics.jollyColors[i][0] = Color.black;
                    }
                }
                else
                {
                    switch (i)
                    {
                        case 1: if (!ConfigMenu.invisJollyP2.Value) continue; break;
                        case 2: if (!ConfigMenu.invisJollyP3.Value) continue; break;
                        case 3: if (!ConfigMenu.invisJollyP4.Value) continue; break;
                    }

                    PlayerGraphics.jollyColors[i][0] = Color.black;
                }
            }
        }
    }

    private IntVector2 OneCycleFoodMeter(On.SlugcatStats.orig_SlugcatFoodMeter orig, SlugcatStats.Name slugName)
    {
        IntVector2 foodMeter = orig(slugName);
        // Only SlugBase characters with only_one_cycle true are changed; one-cycle mode sets both
        // meter values to 43, otherwise x is 7 and y is 4.
        if (SlugBase.SlugBaseCharacter.TryGet(slugName, out var chara) && OnlyOneCycle.TryGet(chara, out var onlyOne) && onlyOne)
        {
            if (ConfigMenu.oneCycle.Value)
            {
                foodMeter.y = 43;
                foodMeter.x = 43;
            }
            else
            {
                foodMeter.y = 4;
                foodMeter.x = 7;
            }
        }
        return foodMeter;
    }

    private void OneCycleRainCycle(On.RainCycle.orig_ctor orig, RainCycle self, World world, float minutes)
    {
        float Min = world.game.setupValues.cycleTimeMin / 60.0f;
        float Max = world.game.setupValues.cycleTimeMax / 60.0f;
        // In one-cycle mode the cycle length becomes a random value between 40 and 100, e.g. a
        // random value of 0.5 gives 70; other cases pass the original minutes on unchanged.
        if (ConfigMenu.oneCycle.Value && SlugBase.SlugBaseCharacter.TryGet(world.game.StoryCharacter, out var chara) && OnlyOneCycle.TryGet(chara, out var onlyOne) && onlyOne)
        {
            Min = 40;
            Max = 100;
            minutes = UnityEngine.Mathf.Lerp(Min, Max, UnityEngine.Random.value);
        }
        orig(self, world, minutes);
    }

    private void OneCycleAddFood(On.Player.orig_AddFood orig, Player self, int add)
    {
        // Food is dropped only when one-cycle mode is on, the player has only_one_cycle true, and
        // the room is in a story session; everything else eats normally.
        if (!(ConfigMenu.oneCycle.Value && OnlyOneCycle.TryGet(self, out var onlyOne) && onlyOne) || self.room?.game.session is not StoryGameSession) orig(self, add);
    }

    private bool DeathPersistentSaveData_CanUseUnlockedGates(On.DeathPersistentSaveData.orig_CanUseUnlockedGates orig, DeathPersistentSaveData self, SlugcatStats.Name slugcat)
    {
        // Gates stay usable when the original allows them, or when monkGates is on and the
        // character has only_one_cycle true.
        return orig(self, slugcat) || (ConfigMenu.monkGates.Value && SlugBase.SlugBaseCharacter.TryGet(slugcat, out var chara) && OnlyOneCycle.TryGet(chara, out var onlyOne) && onlyOne);
    }
}
