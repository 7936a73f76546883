/*
 * Builds the single Remix options tab for the mod, laying out four groups (Jolly Co-op
 * invisibility, tracking logs, oracle encounters, keyboard controls) as a header, a column of
 * checkboxes or a key binder, and a column of labels. One running y coordinate is lowered by 25
 * per row and 35 between groups, then raised again so each label lines up with its checkbox. The
 * static configurables are read elsewhere by the player, oracle and jolly hooks, so changing a
 * value here changes hook behaviour on its next read.
 */
using System;
using System.Runtime.CompilerServices;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using RWCustom;
using UnityEngine;
using BepInEx;
using static UnityEngine.Random;
using static Speedrunner.Plugin;
using Debug = UnityEngine.Debug;
using Menu.Remix.MixedUI;
using Menu.Remix.MixedUI.ValueTypes;
using System.CodeDom.Compiler;
using Vector2 = UnityEngine.Vector2;

namespace Speedrunner;

public partial class ConfigMenu : OptionInterface
{
    /// <summary>
    /// Shared option values bound to the widgets below; other hooks read their .Value directly each
    /// time, so they must be set before any hook fires.
    /// </summary>
    public static Configurable<bool> tracking;
    public static Configurable<bool> meanTracking;
    public static Configurable<bool> skippableEncounter;
    public static Configurable<bool> alternateOE;
    public static Configurable<KeyCode> noClip;

    /// <summary>
    /// Header and label x position; checkboxes sit 20 units right of it, so labels wider than that
    /// overlap the box area.
    /// </summary>
    private const int labelCol = 170;
    private const int checkBoxCol = 190;

    public override void Initialize()
    {
        // Running y cursor starting near the top of the tab; each row lowers it, for example the
        // four jolly checkboxes land at 445, 420, 395 and 370.
        int _y = 470;
        OpTab opTab = new OpTab(this, "The Speedrunner");
        Tabs = new[] { opTab };

        OpLabel jollyCoopHeader = new OpLabel(new Vector2(labelCol, _y), new(128, 24), "Jolly Co-op Invisibility", alignment: FLabelAlignment.Center, bigText: true);
        OpCheckBox invisJollyP1check = new OpCheckBox(invisJollyP1, new Vector2(checkBoxCol, (_y -= 25)));
        OpCheckBox invisJollyP2check = new OpCheckBox(invisJollyP2, new Vector2(checkBoxCol, (_y -= 25)));
        OpCheckBox invisJollyP3check = new OpCheckBox(invisJollyP3, new Vector2(checkBoxCol, (_y -= 25)));
        OpCheckBox invisJollyP4check = new OpCheckBox(invisJollyP4, new Vector2(checkBoxCol, (_y -= 25)));
        // Adding 75 undoes three of the four 25-unit steps, returning to 445 so the first label
        // pairs with the first checkbox; the extra 4 only nudges this label's drawn position, not
        // the cursor.
        OpLabel jollyP1 = new OpLabel(new Vector2(labelCol, (_y += 75) + 4), new(55, 24), "invisDef:");
        OpLabel jollyP2 = new OpLabel(new Vector2(labelCol, (_y -= 25)), new(55, 24), "p2:");
        OpLabel jollyP3 = new OpLabel(new Vector2(labelCol, (_y -= 25)), new(55, 24), "p3:");
        OpLabel jollyP4 = new OpLabel(new Vector2(labelCol, (_y -= 25)), new(55, 24), "p4:");


        // A 35 gap from the last jolly row (370) puts this header at 335, with its checkboxes at
        // 310 and 285.
        OpLabel trackingHeader = new OpLabel(new Vector2(labelCol, (_y -= 35)), new(128, 24), "Tracking Logs", alignment: FLabelAlignment.Center, bigText: true);
        OpCheckBox trackingCheck = new OpCheckBox(tracking, new Vector2(checkBoxCol, (_y -= 25)));
        OpCheckBox meanTrackingCheck = new OpCheckBox(meanTracking, new Vector2(checkBoxCol, (_y -= 25)));
        // Adding 25 walks back up one row to 310 so the labels match the two tracking checkboxes.
        OpLabel trackingOpt = new OpLabel(new Vector2(labelCol, (_y += 25) + 4), new(55, 24), "tracking:");
        OpLabel meanTrackingOpt = new OpLabel(new Vector2(labelCol, (_y -= 25)), new(55, 24), "meanTrack:");

        OpLabel oracleHeader = new OpLabel(new Vector2(labelCol, (_y -= 35)), new(128, 24), "Oracle Encounters", alignment: FLabelAlignment.Center, bigText: true);
        OpCheckBox skippableEncounterCheck = new OpCheckBox(skippableEncounter, new Vector2(checkBoxCol, (_y -= 25)));
        OpCheckBox alternateOECheck = new OpCheckBox(alternateOE, new Vector2(checkBoxCol, (_y -= 25)));
        OpCheckBox oneCycleCheck = new OpCheckBox(oneCycle, new Vector2(checkBoxCol, (_y -= 25)));
        OpCheckBox monkGatesCheck = new OpCheckBox(monkGates, new Vector2(checkBoxCol, (_y -= 25)));
        // Same back-up as the jolly group: from 150 up to 225, matching the first of the four
        // oracle checkboxes.
        OpLabel skippableEncounterOpt = new OpLabel(new Vector2(labelCol, (_y += 75) + 4), new(55, 24), "Skip:");
        OpLabel alternateOEOpt = new OpLabel(new Vector2(labelCol, (_y -= 25)), new(55, 24), "Alt:");
        OpLabel oneCycleOpt = new OpLabel(new Vector2(labelCol, (_y -= 25)), new(55, 24), "OneCycle:");
        OpLabel monkGatesOpt = new OpLabel(new Vector2(labelCol, (_y -= 25)), new(55, 24), "MonkGates:");

        OpLabel keybindHeader = new OpLabel(new Vector2(labelCol, (_y -= 35)), new(128, 24), "Keyboard Controls", alignment: FLabelAlignment.Center, bigText: true);
        // The key binder sits further right and is 30 high, so the cursor drops 30 here instead of
        // 25; the label below is offset by 5 to centre on it.
        OpKeyBinder clipKey = new OpKeyBinder(noClip, new Vector2(255, (_y -= 30)), new(128, 30), false, OpKeyBinder.BindController.AnyController);
        OpLabel clipOpt = new OpLabel(new Vector2(labelCol, _y + 5), new(55, 24), "Noclip:");




        // Widgets are only drawn once added to the tab; anything created above but left out of
        // this list would not appear.
        opTab.AddItems(

            [
                jollyCoopHeader, invisJollyP1check, invisJollyP2check, invisJollyP3check, invisJollyP4check, jollyP1, jollyP2, jollyP3, jollyP4,
                trackingHeader, trackingCheck, meanTrackingCheck, trackingOpt, meanTrackingOpt,
                oracleHeader, skippableEncounterCheck, alternateOECheck, oneCycleCheck, monkGatesCheck, skippableEncounterOpt, alternateOEOpt, oneCycleOpt, monkGatesOpt,
                keybindHeader, clipKey, clipOpt
            ]
        );
    }
}
