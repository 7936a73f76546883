using UnityEngine;
using BepInEx;
using System.Security;
using RWCustom;
using BepInEx.Logging;
using Speedrunner;
using System.Runtime.CompilerServices;
using MonoMod.RuntimeDetour;

namespace Speedrunner;

internal static class ExtensionMethods
{
    public static bool IsSpeedcat(this Player player)
    {
        return player.slugcatStats.name == Plugin.speedrunnerName;
    }
}
