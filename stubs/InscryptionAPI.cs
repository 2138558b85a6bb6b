// Stand-in for InscryptionAPI (cyantist.inscryption.api), the API mod the plugin depends on:
// registering challenges, loading their icons and listing the game's abilities.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using DiskCardGame;
using UnityEngine;

namespace InscryptionAPI.Ascension
{
    public static class ChallengeManager
    {
        // The added challenges, as the challenge screen lists them
        public static readonly List<AscensionChallengeInfo> NewInfos = new List<AscensionChallengeInfo>();

        public static AscensionChallengeInfo Add(string pluginGuid, AscensionChallengeInfo info)
        {
            int lastOfGame = Enum.GetValues(typeof(AscensionChallenge)).Cast<int>().Max();
            info.challengeType = (AscensionChallenge)(lastOfGame + 1 + NewInfos.Count);
            NewInfos.Add(info);
            return info;
        }
    }
}

namespace InscryptionAPI.Card
{
    public static class AbilityManager
    {
        public static readonly List<AbilityInfo> AllAbilityInfos = new List<AbilityInfo>(AbilitiesUtil.AllData);
    }
}

namespace InscryptionAPI.Helpers
{
    public static class TextureHelper
    {
        public enum SpriteType
        {
            ChallengeIcon
        }

        // Finds the file in the plugin folder or a folder under it
        public static Sprite GetImageAsSprite(string fileName, SpriteType type)
        {
            string path = Directory.GetFiles(Paths.PluginPath, fileName, SearchOption.AllDirectories).FirstOrDefault();
            if (path == null)
                throw new FileNotFoundException("Could not find " + fileName + " in " + Paths.PluginPath, fileName);
            Texture2D texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(path)))
                throw new InvalidDataException(fileName + " is not a PNG image");
            return Sprite.Create(texture);
        }
    }
}
