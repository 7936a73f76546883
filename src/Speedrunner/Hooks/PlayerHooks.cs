/*
 * Registers the gameplay and drawing hooks that set the speedrunner campaign apart. The gate,
 * room-script and pup-count hooks compare the session's character or save slot with the
 * speedrunner name. The Jolly face colour hook swaps in a custom eye colour. The draw hook blacks
 * out most player sprites when the player's PlayerInfo reports invisibility. The pup count is a
 * property getter, so it is hooked with a MonoMod Hook built through reflection.
 */
using MonoMod.Cil;
using System.Reflection;
using UnityEngine;

namespace Speedrunner
{
    partial class PlayerHooks
    {
        public static void Apply()
        {
            On.RegionGate.customOEGateRequirements += RegionGate_customOEGateRequirements;

            On.RoomSpecificScript.SU_A43SuperJumpOnly.Update += SU_A43SuperJumpOnly_Update;

            // Reflection finds the public instance getter and the public static replacement by
            // name. The replacement must keep the orig-delegate-plus-instance signature shown
            // below.
            new MonoMod.RuntimeDetour.Hook(
                typeof(StoryGameSession).GetProperty(nameof(StoryGameSession.slugPupMaxCount), BindingFlags.Public | BindingFlags.Instance).GetGetMethod(),
                typeof(PlayerHooks).GetMethod(nameof(StoryGameSession_slugPupMaxCount_get), BindingFlags.Public | BindingFlags.Static));

            On.Player.Update += Player_Update;
            On.AbstractCreature.Realize += AbstractCreature_Realize;
            On.PlayerState.Copy += PlayerState_Copy;

            On.PlayerGraphics.JollyFaceColorMenu += PlayerGraphics_JollyFaceColorMenu;
            On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
        }

        private static bool RegionGate_customOEGateRequirements(On.RegionGate.orig_customOEGateRequirements orig, RegionGate self)
        {
            // The OE gate requirements count as met whenever the original says so or the save slot
            // is the speedrunner's.
            return orig(self) || self.room.game.GetStorySession.saveStateNumber == Plugin.speedrunnerName;
        }

        public static void SU_A43SuperJumpOnly_Update(On.RoomSpecificScript.SU_A43SuperJumpOnly.orig_Update orig, RoomSpecificScript.SU_A43SuperJumpOnly self, bool eu)
        {
            // In the speedrunner campaign this room script is destroyed instead of updated, so its
            // per-frame logic never runs there.
            if (Plugin.speedrunnerName == self.room.game.StoryCharacter)
            {
                self.Destroy();
                return;
            }
            orig(self, eu);
        }

        public delegate int orig_slugPupMaxCount(StoryGameSession self);
        public static int StoryGameSession_slugPupMaxCount_get(orig_slugPupMaxCount orig, StoryGameSession self)
        {
            int result = orig(self);

            // The original count is replaced only for the speedrunner save, and only when the
            // pups-for-everyone flag is off. The result is 2 when one-cycle is off and 1000 when
            // it is on.
            if (self.saveState.saveStateNumber == Plugin.speedrunnerName
                && Plugin.ModEnabled_PupsForEveryone is false)
            {
                if (ConfigMenu.oneCycle.Value is false)
                {
                    return 2;
                }
                return 1000;
            }
            return result;
        }

        public static Color PlayerGraphics_JollyFaceColorMenu(On.PlayerGraphics.orig_JollyFaceColorMenu orig, SlugcatStats.Name slugName, SlugcatStats.Name reference, int playerNumber)
        {
            var result = orig(slugName, reference, playerNumber);
            if (Plugin.speedrunnerName == slugName
                && SlugBase.SlugBaseCharacter.TryGet(slugName, out var slugBaseCharacter)
                && slugBaseCharacter.Features.TryGet(SlugBase.Features.PlayerFeatures.CustomColors, out var customColors))
            {
                // The custom eye colour applies only in DEFAULT mode, or in AUTO mode for player
                // 0. It comes from the second custom colour slot, read with -1. Every other case
                // keeps the original colour.
                if (Options.JollyColorMode.DEFAULT == RWCustom.Custom.rainWorld.options.jollyColorMode
                        || (Options.JollyColorMode.AUTO == RWCustom.Custom.rainWorld.options.jollyColorMode
                            && playerNumber == 0))
                {
                    return customColors[1].GetColor(-1);
                }
            }
            return result;
        }

        private static void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);

            // Runs after the original draw so these overrides win for this frame.
            if (self.player.GetSpeedcat().IsInvisible())
            {
                // Every sprite outside indices 9 to 12 is tinted black, and sprites 7 and 8 are
                // then hidden. For example, sprite 10 keeps its colour while sprite 3 turns black.
                for (int i = 0; i < sLeaser.sprites.Length; i++)
                {
                    if (!(
                        9 <= i
                            && i <= 12
                        ))
                    {
                        sLeaser.sprites[i].color = Color.black;
                    }
                }
                sLeaser.sprites[7].isVisible = false;
                sLeaser.sprites[8].isVisible = false;
            }
        }
    }
}
