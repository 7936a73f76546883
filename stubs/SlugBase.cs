// Stand-in for SlugBase: the characters in each active mod's slugbase/*.json and the features they set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SlugBase
{
    public class SlugBaseCharacter
    {
        static Dictionary<string, SlugBaseCharacter> characters;

        public FeatureList Features;

        public static bool TryGet(SlugcatStats.Name name, out SlugBaseCharacter character)
        {
            characters ??= ModManager.ActiveMods
                .Select(mod => Path.Combine(mod.path, "slugbase"))
                .Where(Directory.Exists)
                .SelectMany(folder => Directory.GetFiles(folder, "*.json"))
                .Select(file => JObject.Parse(File.ReadAllText(file)))
                .ToDictionary(json => (string)json["id"], json => new SlugBaseCharacter { Features = new FeatureList((JObject)json["features"]) });
            character = null;
            return name != null && characters.TryGetValue(name.value, out character);
        }
    }

    public class FeatureList
    {
        readonly JObject json;

        public FeatureList(JObject json)
        {
            this.json = json;
        }

        public bool TryGet<T>(Features.Feature<T> feature, out T value)
        {
            var token = json?[feature.ID];
            value = token == null ? default : feature.Parse(token);
            return token != null;
        }
    }
}

namespace SlugBase.Features
{
    public class Feature<T>
    {
        public readonly string ID;
        internal readonly Func<JToken, T> Parse;

        public Feature(string id, Func<JToken, T> parse)
        {
            ID = id;
            Parse = parse;
        }
    }

    public class PlayerFeature<T> : Feature<T>
    {
        public PlayerFeature(string id, Func<JToken, T> parse) : base(id, parse)
        {
        }

        public bool TryGet(Player player, out T value)
        {
            value = default;
            return SlugBaseCharacter.TryGet(player.SlugCatClass, out var character) && TryGet(character, out value);
        }

        public bool TryGet(SlugBaseCharacter character, out T value) => character.Features.TryGet(this, out value);
    }

    public static class FeatureTypes
    {
        public static PlayerFeature<float> PlayerFloat(string id) => new PlayerFeature<float>(id, json => json.ToObject<float>());

        public static PlayerFeature<bool> PlayerBool(string id) => new PlayerFeature<bool>(id, json => json.ToObject<bool>());
    }

    public static class PlayerFeatures
    {
        public static readonly PlayerFeature<ColorSlot[]> CustomColors = new PlayerFeature<ColorSlot[]>("custom_colors", json => json.Select(slot => new ColorSlot((string)slot["story"])).ToArray());
    }

    public class ColorSlot
    {
        public readonly Color Default;

        // The slot's colour from its hex code, such as "FF2020".
        public ColorSlot(string hex)
        {
            var rgb = Convert.ToUInt32(hex.TrimStart('#'), 16);
            Default = new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
        }

        /// <summary>
        /// playerNumber is ignored and Default comes back for every player, whereas SlugBase picks
        /// that player's colour variant when the character defines one.
        /// </summary>
        public Color GetColor(int playerNumber) => Default;
    }
}
