/*
 * Holds the extra portrait layers for one Jolly player selector: background, body and eyes
 * illustrations added to the owner's sub-objects. The selector hooks switch the layers on and off
 * each frame. Enabling picks colours from the Jolly colour mode and the invisibility toggle.
 * Loading swaps the body and eyes images to a slug-specific file when one exists. Instances come
 * from the weak table in ExtensionMethods, and the finalizer detaches the layers from the owner
 * again.
 */
using JollyCoop;
using JollyCoop.JollyMenu;
using Menu;
using System.IO;
using UnityEngine;

namespace Speedrunner
{
    public class JollyPortraitInfo : PositionedMenuObject
    {
        public bool InvisToggledOn = true;
        /// <summary>
        /// Invisibility is always shown in DEFAULT mode and for player 0 in AUTO mode. In CUSTOM
        /// mode, and in AUTO mode for other players, it follows InvisToggledOn. For example, AUTO
        /// with index 2 and the toggle off gives false.
        /// </summary>
        public bool DisplayInvis(Options.JollyColorMode jollyColorMode, int playerIndex)
            => (Options.JollyColorMode.DEFAULT == jollyColorMode)
                || (Options.JollyColorMode.AUTO == jollyColorMode && playerIndex is 0)
                || (InvisToggledOn 
                    && (Options.JollyColorMode.CUSTOM == jollyColorMode 
                        || (Options.JollyColorMode.AUTO == jollyColorMode && playerIndex != 0)
                        )
                );

        public MenuIllustration Background;
        public MenuIllustration Body;
        public MenuIllustration Eyes;

        public bool PortraitsEnabled;

        /// <summary>
        /// The layers start with the speedrunner image names and are attached and then hidden, so
        /// nothing shows until EnableAllPortraits runs.
        /// </summary>
        public JollyPortraitInfo(JollyPlayerSelector self, JollySetupDialog menu, Vector2 pos, MenuObject owner) : base(menu, owner, pos)
        {
            Background = new MenuIllustration(menu, self, "", "jollyicon_background", pos, true, true);
            Body = new MenuIllustration(menu, self, "", "jollyicon_body-speedrunner", pos, true, true);
            Eyes = new MenuIllustration(menu, self, "", "jollyicon_eyes-speedrunner", pos, true, true);

            AddAllPortraits();
            DisableAllPortraits();
        }

        /// <summary>
        /// Detaches the layers when the finalizer runs. Errors are logged instead of propagated.
        /// </summary>
        ~JollyPortraitInfo()
        {
            try
            {
                RemoveAllPortraits();
            }
            catch (System.Exception ex)
            {
                Plugin.Logger.LogError(ex);
            }
        }

        public void EnableAllPortraits(SlugcatStats.Name actualSlug, SlugcatStats.Name jollySlug, SlugcatStats.Name reference, int index, Options.JollyColorMode jollyColorMode)
        {
            LoadAllPortraits(actualSlug);

            EnableAllPortraits(jollySlug, reference, index, jollyColorMode);
        }

        public void EnableAllPortraits(SlugcatStats.Name jollySlug, SlugcatStats.Name reference, int index, Options.JollyColorMode jollyColorMode)
        {
            PortraitsEnabled = true;
            var displayInvis = DisplayInvis(jollyColorMode, index);

            // Invisible slots get a white body and the background is left as it was. Otherwise the
            // body takes the Jolly body colour and the background is shown.
            EnablePortrait(ref Body, displayInvis ? Color.white : PlayerGraphics.JollyBodyColorMenu(jollySlug, reference));
            EnablePortrait(ref Eyes, PlayerGraphics.JollyFaceColorMenu(jollySlug, reference, index));
            if (!displayInvis)
            {
                EnablePortrait(ref Background);
            }
        }

        public void DisableAllPortraits()
        {
            PortraitsEnabled = false;

            Body.sprite.isVisible = false;
            Eyes.sprite.isVisible = false;
            Background.sprite.isVisible = false;
        }

        public void AddAllPortraits()
        {
            owner.subObjects.Add(Background);
            owner.subObjects.Add(Body);
            owner.subObjects.Add(Eyes);
        }

        public void RemoveAllPortraits()
        {
            owner.subObjects.Remove(Background);
            owner.subObjects.Remove(Body);
            owner.subObjects.Remove(Eyes);
        }

        public void LoadAllPortraits(SlugcatStats.Name slug)
        {
            LoadPortrait(ref Body, slug);
            LoadPortrait(ref Eyes, slug);
        }

        public void LoadPortrait(ref MenuIllustration portrait, SlugcatStats.Name slug)
        {
            // Keeps the name up to and including the first hyphen and appends the slug name, so
            // jollyicon_body-speedrunner with slug White becomes jollyicon_body-White. A name with
            // no hyphen gives IndexOf -1, so the new name is just the slug name.
            var newFileName = portrait.fileName.Remove(portrait.fileName.IndexOf("-") + 1) + slug.value;
            if (portrait.fileName == newFileName)
            {
                return;
            }
            // An unchanged name returns before any file check. A missing image hides this layer
            // and keeps the old file name.
            if (File.Exists(AssetManager.ResolveFilePath("illustrations" + Path.DirectorySeparatorChar + newFileName + ".png")) is false)
            {
                portrait.sprite.isVisible = false;
                return;
            }

            portrait.fileName = newFileName;

            // Loads the new file, then points the sprite at the element of the same name.
            portrait.LoadFile();

            portrait.sprite.SetElementByName(portrait.fileName);
        }

        public void EnablePortrait(ref MenuIllustration portrait, Color colour)
        {
            EnablePortrait(ref portrait);
            portrait.sprite.color = colour;
        }

        public void EnablePortrait(ref MenuIllustration portrait)
        {
            portrait.sprite.isVisible = true;
        }
    }
}
