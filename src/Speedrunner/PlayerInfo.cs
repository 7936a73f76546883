/*
 * Per-player data kept in a weak table keyed by Player. It holds only a weak reference back, so
 * the entry does not keep the player alive. IsInvisible combines the colour mode, arena sessions
 * and the per-player config switches into one answer for the drawing hook.
 */
using System;

namespace Speedrunner
{
    public class PlayerInfo
    {
        public WeakReference<Player> playerRef;
        public float? noClipDistance;

        public bool IsSpeedcat
        {
            get
            {
                return playerRef.TryGetTarget(out var player) && player.SlugCatClass == Plugin.speedrunnerName;
            }
        }

        public PlayerInfo(Player player)
        {
            playerRef = new(player);
        }

        public void Update()
        {
            if (IsSpeedcat && playerRef.TryGetTarget(out var player))
            {
                var room = player.room;
            }
        }

        public bool IsInvisible()
        {
            // Returns false for a non-speedrunner and once the player has been collected.
            if (!IsSpeedcat || !playerRef.TryGetTarget(out var player))
            {
                return false;
            }
            // DEFAULT colour mode or an arena session always makes a speedrunner invisible.
            // Otherwise player numbers 0–3 use the P1–P4 settings, and any other number stays
            // visible.
            bool isInvis = Options.JollyColorMode.DEFAULT == RWCustom.Custom.rainWorld.options.jollyColorMode || player.room?.game.session is ArenaGameSession;
            if (!isInvis)
            {
                switch (player.playerState.playerNumber)
                {
                    case 0:
                        isInvis = ConfigMenu.invisJollyP1.Value;
                        break;
                    case 1:
                        isInvis = ConfigMenu.invisJollyP2.Value;
                        break;
                    case 2:
                        isInvis = ConfigMenu.invisJollyP3.Value;
                        break;
                    case 3:
                        isInvis = ConfigMenu.invisJollyP4.Value;
                        break;
                }
            }
            return isInvis;
        }
    }
}
