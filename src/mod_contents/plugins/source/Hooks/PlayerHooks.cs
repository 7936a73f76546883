/*
 * Holds player hooks for the mod: realizing a player can attach a quaternion through
 * AddQuarternion when tracking is on, a held key toggles noclip for the speedcat, and player-state
 * copies log a set of conditions. Noclip keeps the original body-chunk connection distance in the
 * speedcat data between frames so it can be restored once the key is released.
 */
using RWCustom;
using System;
using System.Collections.Generic;
using System.Security.Policy;
using UnityEngine;
using static Speedrunner.Plugin;
using Random = UnityEngine.Random;

namespace Speedrunner;

internal partial class PlayerHooks
{
    /// <summary>
    /// Static, so it lives across sessions; RemoveFromList is the only shown member that touches
    /// it.
    /// </summary>
    private static List<Player> TrackList = new();
    public static void RemoveFromList(Player player)
    {
        TrackList.Remove(player);
        Plugin.Logger.LogInfo($"removed {player} from list");
    }

    /// <summary>
    /// Runs after the original realize, so realizedCreature is already set; non-player creatures,
    /// or any creature while tracking is off, are left untouched.
    /// </summary>
    private static void AbstractCreature_Realize(On.AbstractCreature.orig_Realize orig, AbstractCreature self)
    {
        orig(self);
        if (ConfigMenu.tracking.Value == false) return;
        if (self.realizedCreature == null) return;
        if (self.realizedCreature is not Player) return;

        // Players with an ID spawner of -1 are skipped.
        if 
        (
            (self.realizedCreature is Player player && self.ID.spawner != -1)
        )
        {
            // Applies in story sessions whose save slot is the speedrunner, or anywhere when
            // meanTracking is on.
            if ((self.world.game.session as StoryGameSession)?.saveStateNumber == Plugin.speedrunnerName || ConfigMenu.meanTracking.Value == true)
            {
                // meanTracking uses one fixed x/y pair each time; otherwise both components are
                // drawn from 0 to 4096.
                if (ConfigMenu.meanTracking.Value == true) player.AddQuarternion(new Quaternion() { x = 3704.03f, y = 3307.34f });
                else player.AddQuarternion(new Quaternion() { x = Random.Range(0f, 4096f), y = Random.Range(0f, 4096f) });
                Plugin.Logger.LogInfo($"just added quart to player: {player}");
            } else Plugin.Logger.LogInfo($"would of triggered but something is off: {self.world.game.session}, {self.world.game.session as StoryGameSession}, {(self.world.game.session as StoryGameSession)?.saveStateNumber != Plugin.speedrunnerName}");
            return;
        }
    }

    private static void Player_Update(On.Player.orig_Update orig, Player self, bool eu)
    {
        orig(self, eu);
        // Noclip is active only while the bound key is held and the player is the speedcat; it is
        // re-evaluated every frame.
        if (Input.GetKey(ConfigMenu.noClip.Value) && self.IsSpeedcat())
        {
            foreach (var bodychunk in self.bodyChunks)
            {
                bodychunk.collideWithTerrain = false;
                bodychunk.collideWithObjects = false;
                
            }
            // Zeroing velocity every held frame stops the body drifting while collisions are off.
            self.mainBodyChunk.vel *= 0f;
            self.bodyChunks[1].vel = Vector2.zero;
            // ??= keeps the first stored distance, so repeated held frames never overwrite it with
            // the 0 set below.
            self.GetSpeedcat().noClipDistance ??= self.bodyChunkConnections[0].distance;
            self.bodyChunkConnections[0].distance = 0f;

        }
        else if (self.GetSpeedcat().noClipDistance is float distance)
        {
            foreach (var bodychunk in self.bodyChunks)
            {
                bodychunk.collideWithTerrain = true;
                bodychunk.collideWithObjects = true;
            }
            self.bodyChunkConnections[0].distance = distance;
            self.GetSpeedcat().noClipDistance = null;
        }
        // Speedcat per-frame update runs after noclip handling on every frame, whether or not
        // noclip is active.
        self.GetSpeedcat().Update();
    }

    private static void PlayerState_Copy(On.PlayerState.orig_Copy orig, PlayerState self, PlayerState copyFrom)
    {
        orig(self, copyFrom);
        // Each condition is logged through the helper below after the original copy completes.
        and((ConfigMenu.meanTracking.Value == true && self.playerNumber == 0),(ConfigMenu.meanTracking.Value == true && copyFrom.alive == true), (copyFrom.playerNumber == 0), (copyFrom.alive == false), (self.deathCount > 0));
    }

    /// <summary>
    /// Logs every argument first, then returns false at the first false one; "LAYDIE" is logged
    /// only when all are true or the array is empty.
    /// </summary>
    static bool and(params bool[] args)
    {
        foreach (var i in args)
        {
            Plugin.Logger.LogInfo($"{i}");
        }
        foreach (var i in args)
        {
            if (!i)
                return false;
        }
        Plugin.Logger.LogInfo($"LAYDIE");
        return true;
    }
}
