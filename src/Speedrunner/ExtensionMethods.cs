/*
 * Extension methods that attach lazily created per-object data to Jolly player selectors and to
 * players through weak tables. Each object gets one entry, created on first request, that lives
 * only as long as the object. A further method tests whether a player's slugcat class is the
 * speedrunner.
 */
using JollyCoop.JollyMenu;
using System.Runtime.CompilerServices;

namespace Speedrunner
{
    public static class ExtensionMethods
    {
        public static ConditionalWeakTable<JollyPlayerSelector, JollyPortraitInfo> JollyPortraitCWT = new();
        public static JollyPortraitInfo GetJollyPortrait(this JollyPlayerSelector jolly)
            => JollyPortraitCWT.GetValue(jolly, _ => new(jolly, jolly.dialog, jolly.portrait.pos, jolly.owner));

        public static ConditionalWeakTable<Player, PlayerInfo> PlayerCWT = new();
        public static PlayerInfo GetSpeedcat(this Player player)
            => PlayerCWT.GetValue(player, _ => new(player));

        public static bool IsSpeedcat(this Player player)
            => player.SlugCatClass == Plugin.speedrunnerName;
    }
}
