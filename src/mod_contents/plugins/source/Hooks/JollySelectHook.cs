/*
 * Patches the Jolly Co-op player selector so its slugcat array gets one extra slot for this mod's
 * character.
 */
using JollyCoop;
using JollyCoop.JollyMenu;
using Menu;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;
using MoreSlugcats;
using System;
using System.Linq;
using UnityEngine;
using static Speedrunner.Plugin;

namespace Speedrunner;

internal static partial class JollySelectMenu
{
    /// <summary>
    /// IL hook on the selector constructor: after the 22-element slugcats array is stored, emitted
    /// code replaces it with a 23-element array.
    /// </summary>
    private static void JollyPlayerSelector_ctor(ILContext il)
    {
        try
        {
            ILCursor cursor = new ILCursor(il);
            // Matches the exact sequence push 22, create array, store to slugcats, and places the
            // cursor after the store so the new code overwrites the freshly stored array.
            if (!cursor.TryGotoNext(
                MoveType.After,
                x => x.MatchLdcI4(22),
                x => x.MatchNewarr<SlugcatStats.Name>(),
                x => x.MatchStfld<JollyPlayerSelector>("slugcats")
            ))
            {
                // The throw is caught below and only logged, so on a mismatch the constructor
                // stays unpatched.
                throw new Exception("Failed to find 22 slugcat cap IL hook!");
            }
            // Add next slugcat
            cursor.Emit(OpCodes.Ldarg_0);
            cursor.EmitDelegate((JollyPlayerSelector self) =>
            {
                SlugcatStats.Name[] allSlugcats = self.GetAllSlugcats().ToArray();
                // Copies only the first 22 names from GetAllSlugcats, so this expects at least 22
                // entries there.
                self.slugcats = new SlugcatStats.Name[23];
                for (int i = 0; i < 22; i++)
                {
                    self.slugcats[i] = allSlugcats[i];
                }
                // The last slot holds LoopJet when the configured name's value is "Speedrunner",
                // otherwise the mod's own name.
                self.slugcats[22] = Plugin.speedrunnerName.value == "Speedrunner" ? MoreSlugcatsEnums.SlugcatStatsName.LoopJet : Plugin.speedrunnerName;
            });
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
