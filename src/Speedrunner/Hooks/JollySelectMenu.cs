/*
 * Hooks the Jolly Co-op player selector so slots showing the speedrunner use the mod's own
 * portrait layers instead of the stock portrait. Update decides each frame whether to hide the
 * stock sprite and enable the custom layers. GrafUpdate then recolours those layers with the
 * selector's fade, but only while Update has left them enabled.
 */
using JollyCoop;
using JollyCoop.JollyMenu;
using UnityEngine;

namespace Speedrunner
{
    static partial class JollySelectMenu
    {
        public static void Apply()
        {
            On.JollyCoop.JollyMenu.JollyPlayerSelector.Update += JollyPlayerSelector_Update;
            On.JollyCoop.JollyMenu.JollyPlayerSelector.GrafUpdate += JollyPlayerSelector_GrafUpdate;
            IL.JollyCoop.JollyMenu.JollyPlayerSelector.ctor += JollyPlayerSelector_ctor;
        }

        public static void JollyPlayerSelector_Update(On.JollyCoop.JollyMenu.JollyPlayerSelector.orig_Update orig, JollyPlayerSelector self)
        {
            orig(self);

            // Resolves which slugcat this slot shows on the current page. The custom layers appear
            // only when that is the speedrunner and the colour mode and toggle call for
            // invisibility. Otherwise the stock sprite is restored and the layers are hidden.
            var Slug = JollyCustom.SlugClassMenu(self.index, self.dialog.currentSlugcatPageName);
            if (Plugin.speedrunnerName == Slug
                    && self.GetJollyPortrait().DisplayInvis(self.dialog.Options.jollyColorMode, self.index))
            {
                self.portrait.sprite.isVisible = false;

                // Index 0 maps to the name JollyPlayer1, index 1 to JollyPlayer2, and so on. The
                // reference class always comes from player 0's options.
                self.GetJollyPortrait().EnableAllPortraits(Slug, new SlugcatStats.Name("JollyPlayer" + (self.index + 1)), self.JollyOptions(0).playerClass, self.index, self.dialog.Options.jollyColorMode);
                return;
            }
            self.portrait.sprite.isVisible = true;
            self.GetJollyPortrait().DisableAllPortraits();
        }

        public static void JollyPlayerSelector_GrafUpdate(On.JollyCoop.JollyMenu.JollyPlayerSelector.orig_GrafUpdate orig, JollyPlayerSelector self, float timeStacker)
        {
            orig(self, timeStacker);

            if (self.GetJollyPortrait().PortraitsEnabled)
            {
                // The body is tinted white when invisibility is displayed and takes the selector's
                // body tint otherwise. The eyes always take the face tint.
                self.GetJollyPortrait().Body.sprite.color = self.FadePortraitSprite(self.GetJollyPortrait().DisplayInvis(self.dialog.Options.jollyColorMode, self.index) ? Color.white : self.bodyTintColor, timeStacker);
                self.GetJollyPortrait().Eyes.sprite.color = self.FadePortraitSprite(self.faceTintColor, timeStacker);
            }
        }
    }
}
