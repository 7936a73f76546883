/*
 * Changes what both oracles say in the speedrunner campaign. The two AddEvents hooks replace the
 * stock first-meeting dialogue with text files loaded through LoadEventsFromFile. The pearl intro
 * hook appends one extra line after the normal intro. LoadEventsFromFile finds a language- and
 * save-specific text file, falling back to English. It parses each line after the first into text,
 * special or wait events and appends them to the conversation's event queue.
 */
using System.Text.RegularExpressions;
using System;
using System.IO;
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace Speedrunner
{
    static partial class OracleHooks
    {
        public static void Apply()
        {
            Plugin.Logger.LogInfo("ORACLEAPPLY");
            On.PebblesPearl.Update += PebblesPearl_Update;
            On.Oracle.OracleSwarmer.BitByPlayer += OracleSwarmer_BitByPlayer;
            On.SLOracleBehaviorHasMark.MoonConversation.PearlIntro += MoonConversation_PearlIntro;
            On.SLOracleBehaviorHasMark.MoonConversation.AddEvents += MoonConversation_AddEvents;
            On.SSOracleBehavior.PebblesConversation.AddEvents += PebblesConversation_AddEvents;
        }

        /// <summary>
        /// Falls through to the original whenever any check fails. All of these must hold: a story
        /// session whose character is the speedrunner, an oracle in region SS or with the SS ID,
        /// and the Pebbles_White conversation.
        /// </summary>
        private static void PebblesConversation_AddEvents(On.SSOracleBehavior.PebblesConversation.orig_AddEvents orig, SSOracleBehavior.PebblesConversation self)
        {
            if (self.owner.oracle.room.game?.StoryCharacter != null)
            {
                if (self.owner.oracle.room.game?.StoryCharacter == Plugin.speedrunnerName)
                {
                    if ("SS" == self.owner.oracle.room.world.region.name || Oracle.OracleID.SS == self.owner.oracle.ID)
                    {
                        if (Conversation.ID.Pebbles_White == self.id)
                        {
                            // The conversations-had counter moves from 0 to 1 only at the first
                            // meeting, and later meetings leave it as it is. The custom file then
                            // replaces the stock events, and the original is skipped.
                            if (self.owner.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0)
                            {
                                self.owner.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad += 1;
                            }

                            self.LoadEventsFromFile("SSOracleFirstMeeting", Plugin.speedrunnerName);
                            return;
                        }
                    }
                }
            }
            orig(self);
        }

        static void MoonConversation_PearlIntro(On.SLOracleBehaviorHasMark.MoonConversation.orig_PearlIntro orig, SLOracleBehaviorHasMark.MoonConversation self)
        {
            orig(self);

            // The original runs first, so this line is queued after the intro's own events, and
            // only in the speedrunner save.
            if (self.currentSaveFile == Plugin.speedrunnerName)
            {
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("You know, I'm surprised you have the time to bring me pearls, but I'll do my best to read this regardless."), 10));
            }
        }

        private static void MoonConversation_AddEvents(On.SLOracleBehaviorHasMark.MoonConversation.orig_AddEvents orig, SLOracleBehaviorHasMark.MoonConversation self)
        {
            // For the speedrunner's first post-mark meeting, the custom file replaces the stock
            // dialogue and every player in the game is killed, but only while neurons remain.
            // Clamping to 0–5 leaves this test equal to neuronsLeft > 0. With no neurons left,
            // nothing is queued and the original is not called either. Any other conversation or
            // save goes to the original.
            if (self.id == Conversation.ID.MoonFirstPostMarkConversation && self.currentSaveFile == Plugin.speedrunnerName)
            {
                if (Mathf.Clamp(self.State.neuronsLeft, 0, 5) > 0)
                {
                    self.LoadEventsFromFile("SLOracleFirstMeeting", Plugin.speedrunnerName);

                    foreach(var player in self.myBehavior.oracle.room.game.Players)
                    {
                        player.Die();
                    }
                }
            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// Appends events parsed from a text file to self.events. saveFile selects a variant file,
        /// and oneRandomLine keeps one seeded random line. A parse failure queues a TEXT ERROR
        /// event instead of throwing.
        /// </summary>
        public static void LoadEventsFromFile(this Conversation self, string fileName, SlugcatStats.Name saveFile = null, bool oneRandomLine = false, int randomSeed = 0)
        {
            UnityEngine.Debug.Log("~~~LOAD CONVO " + fileName);

            InGameTranslator.LanguageID languageID = self.interfaceOwner.rainWorld.inGameTranslator.currentLanguage;
            string path;
            // The loop runs at most twice: once in the current language, then in English. A
            // missing English file returns without adding events.
            while (true)
            {
                path = AssetManager.ResolveFilePath(self.interfaceOwner.rainWorld.inGameTranslator.SpecificTextFolderDirectory(languageID) + Path.DirectorySeparatorChar + fileName + ".txt");

                // Prefers fileName-saveFile.txt, for example SSOracleFirstMeeting followed by a
                // hyphen and the speedrunner name. It falls back to plain fileName.txt in the same
                // folder when that variant is absent.
                if (saveFile != null)
                {
                    string tempPath = path;

                    path = AssetManager.ResolveFilePath(self.interfaceOwner.rainWorld.inGameTranslator.SpecificTextFolderDirectory(languageID) + Path.DirectorySeparatorChar + fileName + "-" + saveFile.value + ".txt");
                    if (!File.Exists(path))
                    {
                        path = tempPath;
                    }
                }

                if (!File.Exists(path))
                {
                    UnityEngine.Debug.Log("NOT FOUND " + path);

                    if (languageID == InGameTranslator.LanguageID.English)
                    {
                        return;
                    }
                    else
                    {
                        UnityEngine.Debug.Log("RETRY WITH ENGLISH");
                        languageID = InGameTranslator.LanguageID.English;
                    }
                    continue;
                }
                else
                {
                    break;
                }
            }

            string s = File.ReadAllText(path, Encoding.UTF8);
            // An empty file adds no events.
            if (s.Length == 0)
            {
                return;
            }

            // Lines are split on CRLF only. Index 0 is skipped in both branches below, so the
            // file's first line never becomes an event.
            var lines = Regex.Split(s, "\r\n");
            try
            {
                if (oneRandomLine)
                {
                    var list = new List<Conversation.TextEvent>();
                    for (int i = 1; i < lines.Length; i++)
                    {
                        // A three-part line gives parts 0 and 1 as the event's two numbers and
                        // part 2 as its text. A single non-empty part becomes text with both
                        // numbers 0, and other shapes are dropped.
                        string[] array = LocalizationTranslator.ConsolidateLineInstructions(lines[i]);
                        if (array.Length == 3)
                        {
                            list.Add(new Conversation.TextEvent(self, int.Parse(array[0], NumberStyles.Any, CultureInfo.InvariantCulture), array[2], int.Parse(array[1], NumberStyles.Any, CultureInfo.InvariantCulture)));
                        }
                        else if (array.Length == 1 && array[0].Length > 0)
                        {
                            list.Add(new Conversation.TextEvent(self, 0, array[0], 0));
                        }
                    }
                    if (list.Count > 0)
                    {
                        // Saves Unity's global random state, seeds it and restores it afterwards,
                        // so other random draws are undisturbed. The same seed always picks the
                        // same line; for example, five candidates with seed 3 always give the same
                        // index in 0–4.
                        UnityEngine.Random.State state = UnityEngine.Random.state;
                        UnityEngine.Random.InitState(randomSeed);
                        Conversation.TextEvent item = list[UnityEngine.Random.Range(0, list.Count)];
                        UnityEngine.Random.state = state;
                        self.events.Add(item);
                    }
                }
                else
                {
                    for (int i = 1; i < lines.Length; i++)
                    {
                        string[] array = LocalizationTranslator.ConsolidateLineInstructions(lines[i]);
                        if (array.Length == 3)
                        {
                            // With MSC active, a line whose middle part is not an integer but
                            // whose last part is gets read as number, text, number. Otherwise the
                            // layout is number, number, text as in the random branch.
                            if (ModManager.MSC && !int.TryParse(array[1], NumberStyles.Any, CultureInfo.InvariantCulture, out _) && int.TryParse(array[2], NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                            {
                                self.events.Add(new Conversation.TextEvent(self, int.Parse(array[0], NumberStyles.Any, CultureInfo.InvariantCulture), array[1], int.Parse(array[2], NumberStyles.Any, CultureInfo.InvariantCulture)));
                            }
                            else
                            {
                                self.events.Add(new Conversation.TextEvent(self, int.Parse(array[0], NumberStyles.Any, CultureInfo.InvariantCulture), array[2], int.Parse(array[1], NumberStyles.Any, CultureInfo.InvariantCulture)));
                            }
                        }
                        else if (array.Length == 2)
                        {
                            // Two-part lines are commands. SPECEVENT queues a special event named
                            // by part 1, and PEBBLESWAIT queues a pause whose integer comes from
                            // part 1. Any other two-part line is ignored.
                            if (array[0] == "SPECEVENT")
                            {
                                self.events.Add(new Conversation.SpecialEvent(self, 0, array[1]));
                            }
                            else if (array[0] == "PEBBLESWAIT")
                            {
                                self.events.Add(new SSOracleBehavior.PebblesConversation.PauseAndWaitForStillEvent(self, null, int.Parse(array[1], NumberStyles.Any, CultureInfo.InvariantCulture)));
                            }
                        }
                        else if (array.Length == 1 && array[0].Length > 0)
                        {
                            self.events.Add(new Conversation.TextEvent(self, 0, array[0], 0));
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // A parse failure, such as a non-numeric field in a number slot, stops parsing.
                // Events already added stay queued, and a TEXT ERROR line is appended after them.
                UnityEngine.Debug.Log("TEXT ERROR");
                self.events.Add(new Conversation.TextEvent(self, 0, "TEXT ERROR", 100));
                UnityEngine.Debug.LogException(ex);
            }
        }
    }
}
