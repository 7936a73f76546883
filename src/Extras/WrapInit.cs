/*
 * Builds a mod-init hook that runs the original init first and then calls the given resource
 * loader only on the first call. Any exception from the loader is logged instead of propagated.
 */
using System;
using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace
internal static class Extras
{
    static bool _initialized;

    public static On.RainWorld.hook_OnModsInit WrapInit(Action<RainWorld> loadResources)
        => (orig, self) =>
        {
            orig(self);

            try
            {
                if (_initialized is false)
                {
                    _initialized = true;

                    loadResources(self);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        };
}
