/*
 * Runs the plugin's Awake once, as the game does, and gives each test its own AscensionSaveData.
 * The helpers build runs, hands and draw piles through the game classes, so the plugin's patches
 * run on them. Every test shares the static AscensionSaveData.Data, which is why the assembly
 * attribute turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DiskCardGame;
using InscryptionAPI.Ascension;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MoreChallenges.Tests
{
    // Loads the plugin once, as the game does, and gives each test a fresh save
    public abstract class PluginTest
    {
        static PluginTest()
        {
            // Awake is a non-public instance method. Running it in the static constructor
            // registers the challenges only once; running it per test would append 18 more to
            // NewInfos each time.
            typeof(Plugin).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Plugin(), null);
        }

        protected PluginTest()
        {
            // A new save clears activeChallenges for each test. Within a test they build up over
            // NewRun calls.
            AscensionSaveData.Data = new AscensionSaveData();
        }

        // Starts a run with the challenges named by title, or by AscensionChallenge name for the game's own
        protected static RunState NewRun(int failedRuns, params string[] challenges)
        {
            foreach (string name in challenges)
            {
                AscensionChallengeInfo info = ChallengeManager.NewInfos.Find(x => x.title == name);
                // Titles are looked up first. Any other name must be an AscensionChallenge member,
                // such as "LessConsumables", or Enum.Parse throws. A name given twice is added
                // twice.
                AscensionSaveData.Data.activeChallenges.Add(info != null ? info.challengeType : Enum.Parse<AscensionChallenge>(name));
            }
            AscensionSaveData.Data.numRunsSinceReachedFirstBoss = failedRuns;
            // The same three cards always start the deck. The challenges and failedRuns decide the
            // rest.
            AscensionSaveData.Data.NewRun(new List<CardInfo> { CardLoader.GetCardByName("Stoat"), CardLoader.GetCardByName("FieldMouse"), CardLoader.GetCardByName("Ouroboros") });
            return AscensionSaveData.Data.currentRun;
        }

        protected static string DeckOf(RunState run)
        {
            // Ordinal sorting makes the expected strings independent of culture. For example,
            // "Stinkbug_Talking" comes before "Stoat_Talking".
            return string.Join(" ", run.playerDeck.Cards.Select(x => x.name).OrderBy(x => x, StringComparer.Ordinal));
        }

        protected static PlayableCard Draw(string name)
        {
            PlayableCard card = new PlayableCard(CardLoader.GetCardByName(name));
            // Adding the card through AddCardToHand lets patches on drawing change it, for example
            // by adding sigils.
            new PlayerHand().AddCardToHand(card);
            return card;
        }

        protected static SidePileFigurine Figurine()
        {
            Part1CardDrawPiles drawPiles = new Part1CardDrawPiles();
            drawPiles.UpdateSidePileFigurine();
            // The figurine is read after UpdateSidePileFigurine, so it reflects the challenges
            // active at that point.
            return drawPiles.Figurine;
        }
    }
}
