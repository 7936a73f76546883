/*
 * Declares the mod's Remix settings and the helpers that place them on the first tab. The
 * constructor binds each setting to the config with a key and a default. The P1–P4 invisibility,
 * one-cycle and Monk-gates settings also carry a description and a tag whose first entry is short
 * label text. AddCheckBox pairs a checkbox with a label read from that tag, so it needs a bound
 * configurable whose first tag is a string. Both helpers write into Tabs[0], so they only work
 * once Tabs holds a tab.
 */
using Menu.Remix.MixedUI;
using Menu.Remix.MixedUI.ValueTypes;
using UnityEngine;

// ReSharper disable once InconsistentNaming
namespace Speedrunner
{
    public partial class ConfigMenu : OptionInterface
    {
        private const float topRow = 550f;

        private const float firstCol = 130f;
        private static readonly float secondCol = 355f;

        /// <summary>
        /// Creating this during static initialization runs the constructor, so the static
        /// configurables below are already bound when any of them is first read.
        /// </summary>
        public static ConfigMenu instance = new ConfigMenu();

        public static Configurable<bool> invisJollyP1;
        public static Configurable<bool> invisJollyP2;
        public static Configurable<bool> invisJollyP3;
        public static Configurable<bool> invisJollyP4;

        public static Configurable<bool> oneCycle;
        public static Configurable<bool> monkGates;

        public ConfigMenu()
        {
            invisJollyP1 = config.Bind("invisJollyP1", true, new ConfigurableInfo("Give Player 1 invisibility with custom eye colors.", tags: new object[]
            {
                "Player 1",
            }));
            invisJollyP2 = config.Bind("invisJollyP2", true, new ConfigurableInfo("Give Player 2 invisibility with custom eye colors.", tags: new object[]
            {
                "Player 2",
            }));
            invisJollyP3 = config.Bind("invisJollyP3", true, new ConfigurableInfo("Give Player 3 invisibility with custom eye colors.", tags: new object[]
            {
                "Player 3",
            }));
            invisJollyP4 = config.Bind("invisJollyP4", true, new ConfigurableInfo("Give Player 4 invisibility with custom eye colors.", tags: new object[]
            {
                "Player 4",
            }));

            oneCycle = config.Bind("oneCycle", true, new ConfigurableInfo("You only live for one cycle.", tags: new object[]
            {
                "One Cycle",
            }));
            monkGates = config.Bind("monkGates", false, new ConfigurableInfo("Enable Monk-style gates. Requires a new save in this campaign to properly work.", tags: new object[]
            {
                "Enable Monk-style Gates",
            }));
            // These settings are bound with only a key and a default, so they get no description
            // or tag.
            tracking = config.Bind("tracking", false);
            meanTracking = config.Bind("meanTracking", false);
            skippableEncounter = config.Bind("skippableEncounter", true);
            alternateOE = config.Bind("alternateOE", true);
            noClip = config.Bind("Noclip", KeyCode.V);
        }

        /// <summary>
        /// Adds a plain label to the first tab at the given position. x defaults to 280 and the
        /// size to 20 by 20.
        /// </summary>
        void AddTextLabel(string text, float pos_y, float pos_x = 280f, float size_x = 20f, float size_y = 20f, bool bigText = false)
        {
            var Label = new OpLabel(new(pos_x, pos_y), new(size_x, size_y), text, bigText: bigText);

            Tabs[0].AddItems(
                Label
            );
        }

        /// <summary>
        /// The checkbox is bound to the configurable, so toggling it writes that setting. Both the
        /// box and its label show the setting's description as hover text.
        /// </summary>
        void AddCheckBox(Configurable<bool> optionText, float x, float y)
        {
            var checkBox = new OpCheckBox(optionText, new(x, y))
            {
                description = optionText.info.description
            };

            // The label sits 40 right and 2 up from the box, so a box at (130, 550) gets its label
            // at (170, 552). Its text is the first tag cast with as, so a non-string tag yields
            // null.
            var checkBoxLabel = new OpLabel(x + 40, y + 2, optionText.info.Tags[0] as string)
            {
                description = optionText.info.description
            };

            Tabs[0].AddItems(
                checkBox,
                checkBoxLabel
            );
        }
    }
}
