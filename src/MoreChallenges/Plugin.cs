/*
 * Adds eighteen Ascension challenges to Inscryption: six with positive point values and twelve
 * assists with negative ones. Awake creates one Harmony instance and passes it to each nested
 * class's Register. Register builds an AscensionChallengeInfo, stores the challenge type returned
 * by ChallengeManager.Add in ID, and patches only that class's own methods. Most patches are
 * postfixes on AscensionSaveData.NewRun that edit the freshly built deck, consumables, totems,
 * region order or lives. Several of these read other classes' IDs so that overlapping deck edits
 * stand down. The remaining patches change hand draws, card death, the side-pile figurine and the
 * Fecundity copy mods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InscryptionAPI.Ascension;
using InscryptionAPI.Card;
using BepInEx;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Helpers;
using Pixelplacement;
using UnityEngine;

namespace MoreChallenges
{
    /// <summary>
    /// The hard dependency on the API plugin makes BepInEx load that plugin first and refuse to
    /// load this one without it; every Register call relies on its ChallengeManager and
    /// TextureHelper.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency("cyantist.inscryption.api", BepInDependency.DependencyFlags.HardDependency)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Used three ways: as the BepInEx plugin ID, as the Harmony instance ID, and as the owner
        /// GUID passed to every ChallengeManager.Add call.
        /// </summary>
        private const string PluginGuid = "galrafen.inscryption.morechallenges";
        private const string PluginName = "MoreChallenges";
        private const string PluginVersion = "1.0.0";

        /// <summary>
        /// Runs once when BepInEx loads the plugin. Every challenge is registered here before a run
        /// can start, so each ID property is already set by the time a NewRun postfix reads another
        /// class's ID. The call order is also the order in which challenges are added and their
        /// patches applied.
        /// </summary>
        private void Awake()
        {
            Logger.LogInfo("Loaded MoreChallenges!");
            // A single Harmony instance is shared by all Register calls, so every patch in this
            // file is owned by the plugin GUID.
            Harmony harmony = new Harmony(PluginGuid);

            NoPeltsChallenge.Register(harmony);
            AllSprintersChallenge.Register(harmony);
            AllAnnoyingChallenge.Register(harmony);
            AllWaterborneChallenge.Register(harmony);
            UnfairHandChallenge.Register(harmony);
            NuzlockeChallenge.Register(harmony);
            SpecialDaggerAssist.Register(harmony);
            SortedMapsAssist.Register(harmony);
            ClassicDeckAssist.Register(harmony);
            SquirrelTotemAssist.Register(harmony);
            BetterPeltsAssist.Register(harmony);
            BestPeltsAssist.Register(harmony);
            NoPenaltyAssist.Register(harmony);
            DraftingAssist.Register(harmony);
            BeesAssist.Register(harmony);
            OPTotemsAssist.Register(harmony);
            PowerfulFecundityAssist.Register(harmony);
            ThreeCandlesAssist.Register(harmony);
        }

        /// <summary>
        /// Challenge that reshapes only the starting side cards through a NewRun postfix. It reads
        /// the Classic Deck ID, and ClassicDeck, BetterPelts, BestPelts, NoPenalty and Drafting
        /// read this class's ID in turn.
        /// </summary>
        public static class NoPeltsChallenge
        {
            /// <summary>
            /// Challenge type handed back by ChallengeManager.Add in Register. It holds the enum
            /// default until Register runs. Each nested class below has the same property, and
            /// other classes read it to decide whether their own edits should yield.
            /// </summary>
            public static AscensionChallenge ID { get; private set; }

            /// <summary>
            /// Every Register in this file follows these steps: build the info with a title, two
            /// icons loaded by file name (normal and activated), a description and a point value.
            /// It then registers the info, keeps only the returned challengeType, and calls
            /// PatchAll on this type so that only the Harmony attributes declared inside it are
            /// applied.
            /// </summary>
            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "No Pelts";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("nopelts.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Start with an Opossum and Ring Worm in place of your Rabbit Pelts.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("nopelts_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = 10;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(NoPeltsChallenge));
            }

            /// <summary>
            /// Postfix, so it runs after NewRun has built the run and its deck. __instance is the
            /// save data that NewRun was called on.
            /// </summary>
            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(AscensionSaveData __instance)
            {
                // Skipped under Classic Deck. That postfix already strips these cards and picks
                // its own replacement deck when No Pelts is on.
                if (AscensionSaveData.Data.ChallengeIsActive(ID) && !AscensionSaveData.Data.ChallengeIsActive(Plugin.ClassicDeckAssist.ID))
                {
                    // numRunsSinceReachedFirstBoss selects which side cards to change. At count 0
                    // the code swaps two PeltHare for one Opossum and one RingWorm. For example,
                    // two PeltHare become Opossum plus RingWorm.
                    if (__instance.numRunsSinceReachedFirstBoss == 0)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Opossum"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("RingWorm"));
                    }
                    // At count 1 only one PeltHare is swapped, for a RingWorm. NoPenaltyAssist
                    // treats the other slot at this count as an Opossum. Counts above 1 are left
                    // unchanged.
                    if (__instance.numRunsSinceReachedFirstBoss == 1)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("RingWorm"));
                    }
                }
            }
        }

        /// <summary>
        /// Challenge made of a single prefix on PlayerHand.AddCardToHand. Nothing is cached: the
        /// active check runs again for every card added to the hand.
        /// </summary>
        public static class AllSprintersChallenge
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "All Sprinters";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("allsprinters.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Drawn cards gain the Sprinter sigil.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("allsprinters_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = 20;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(AllSprintersChallenge));
            }

            // Add the sprinter ability to all player cards
            [HarmonyPatch(typeof(PlayerHand), "AddCardToHand")]
            [HarmonyPrefix]
            public static void OnAddCardToHand(PlayableCard card, PlayerHand __instance)
            {
                // As a prefix, this attaches the mod before the original places the card in the
                // hand. All Annoying and All Waterborne patch the same method, so with several of
                // them active a drawn card gets one temporary mod from each.
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                    card.AddTemporaryMod(new CardModificationInfo(Ability.Strafe));
            }
        }

        /// <summary>
        /// Same structure as AllSprintersChallenge, differing only in the ability added and the
        /// point value.
        /// </summary>
        public static class AllAnnoyingChallenge
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "All Annoying";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("allannoying.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Drawn cards gain the Annoying sigil.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("allannoying_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = 30;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(AllAnnoyingChallenge));
            }

            // Add the Annoying ability to all player cards
            [HarmonyPatch(typeof(PlayerHand), "AddCardToHand")]
            [HarmonyPrefix]
            public static void OnAddCardToHand(PlayableCard card, PlayerHand __instance)
            {
                // Same check-then-mod pattern as All Sprinters, adding Ability.BuffEnemy.
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                    card.AddTemporaryMod(new CardModificationInfo(Ability.BuffEnemy));
            }
        }

        public static class AllWaterborneChallenge
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "All Waterborne";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("allwaterborne.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Drawn cards gain the Waterborne sigil.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("allwaterborne_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = 30;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(AllWaterborneChallenge));
            }

            // Add the Waterborne ability to all player cards
            [HarmonyPatch(typeof(PlayerHand), "AddCardToHand")]
            [HarmonyPrefix]
            public static void OnAddCardToHand(PlayableCard card, PlayerHand __instance)
            {
                // Same pattern again, adding Ability.Submerge.
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                    card.AddTemporaryMod(new CardModificationInfo(Ability.Submerge));
            }
        }

        /// <summary>
        /// When active, replaces the game's fair opening-hand selection with a plain seeded random
        /// draw from the deck.
        /// </summary>
        public static class UnfairHandChallenge
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Unfair Hand";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("unfairhand.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Start with random, sometimes unplayable cards in your hand.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("unfairhand_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = 40;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(UnfairHandChallenge));
            }

            /// <summary>
            /// Prefix that takes over Deck.GetFairHand. ___cards and ___randomSeed are the deck's
            /// private fields, injected by Harmony by reference, so the seed advanced here is
            /// written back to the deck for later calls.
            /// </summary>
            [HarmonyPatch(typeof(Deck), "GetFairHand")]
            [HarmonyPrefix]
            public static bool OnGetFairHand(Deck __instance, ref List<CardInfo> __result, ref List<CardInfo> ___cards, ref int ___randomSeed, int numCards, bool includeTier0Card = true, List<CardInfo> existingHand = null)
            {
                // Returning false skips the original method and hands back __result. Returning
                // true lets the original run unchanged.
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                {
                    // Draws come from a copy, so the deck's own card list is not touched by
                    // building the hand.
                    List<CardInfo> cards = new List<CardInfo>(___cards);
                    List<CardInfo> hand = new List<CardInfo>();
                    // Cards already in the hand are taken out of the pool and kept, and the hand
                    // only grows up to numCards. For example, an existing hand of 2 with numCards
                    // 4 draws 2 more. An existing hand already at or above numCards is returned
                    // without drawing.
                    if (existingHand != null)
                    {
                        cards.RemoveAll((CardInfo x) => existingHand.Contains(x));
                        hand.AddRange(existingHand);
                    }
                    // Draws without replacement: each pass picks an index from 0 to cards.Count
                    // using the current seed, then increments the seed. A given starting seed
                    // therefore always yields the same hand. The loop expects the pool to hold at
                    // least as many cards as are still missing from the hand.
                    while (hand.Count < numCards)
                    {
                        CardInfo item = cards[SeededRandom.Range(0, cards.Count, ___randomSeed++)];
                        hand.Add(item);
                        cards.Remove(item);
                    }
                    __result = hand;
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Makes losses permanent by editing the run's persistent deck from a postfix on card
        /// death.
        /// </summary>
        public static class NuzlockeChallenge
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Nuzlocke";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("nuzlocke.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Cards are removed from your deck when they die.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("nuzlocke_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = 50;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(NuzlockeChallenge));
            }

            /// <summary>
            /// Runs after the original Die for every card that dies, on either side of the board.
            /// </summary>
            [HarmonyPatch(typeof(PlayableCard), "Die")]
            [HarmonyPostfix]
            public static void OnCardDie(PlayableCard __instance)
            {
                // Opponent cards are ignored, so only the player's cards are removed.
                if (AscensionSaveData.Data.ChallengeIsActive(ID) && !__instance.OpponentCard)
                {
                    DeckInfo playerDeck = AscensionSaveData.Data.currentRun.playerDeck;
                    // The dying PlayableCard is matched to the deck by card name, not by instance.
                    // With several copies, the first entry found is the one removed, one removal
                    // per death.
                    if (playerDeck.Cards.Exists((CardInfo x) => x.name == __instance.Info.name))
                    {
                        CardInfo cardInfo = playerDeck.Cards.Find((CardInfo x) => x.name == __instance.Info.name);
                        // Deck entries that carry DrawCopyOnDeath are exempt. The check reads the
                        // deck's CardInfo, not the dying card's info.
                        if (!cardInfo.HasAbility(Ability.DrawCopyOnDeath))
                        {
                            playerDeck.RemoveCard(cardInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps a starting consumable when a run is created.
        /// </summary>
        public static class SpecialDaggerAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Special Dagger";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("specialdagger.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "You start with the Special Dagger.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("specialdagger_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -5;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(SpecialDaggerAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(ref AscensionSaveData __instance)
            {
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                {
                    // Applies only when fewer than two Less Consumables challenges are active. For
                    // example, with one active the swap still happens, and with two it is skipped.
                    // Remove takes the first "Pliers" entry if there is one, and SpecialDagger is
                    // added either way.
                    if (__instance.GetNumChallengesOfTypeActive(AscensionChallenge.LessConsumables) < 2)
                    {
                        __instance.currentRun.consumables.Remove("Pliers");
                        __instance.currentRun.consumables.Add("SpecialDagger");
                    }
                }
            }
        }

        public static class SortedMapsAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Sorted Maps";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("sortedmaps.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "The maps are no longer shuffled.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("sortedmaps_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -5;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(SortedMapsAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(ref AscensionSaveData __instance)
            {
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                {
                    // Overwrites whatever order NewRun chose with the fixed order 0, 1, 2, so
                    // regions come in index order. The array always has exactly three entries.
                    __instance.currentRun.regionOrder = new int[] { 0, 1, 2 };
                }
            }
        }

        /// <summary>
        /// Builds a fixed four-card deck in place of the starter deck. Every other deck-editing
        /// NewRun postfix here checks this ID and stands down, so this one alone decides the deck
        /// when active, using the No Pelts and No Penalty IDs to choose the variant.
        /// </summary>
        public static class ClassicDeckAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Classic Deck";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("classicdeck.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Start with the classic Act I deck in place of your starter deck.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("classicdeck_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -5;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(ClassicDeckAssist));
            }

            /// <summary>
            /// starterDeck is bound by name to NewRun's parameter of the same name, so this postfix
            /// sees the starter cards the run was built from.
            /// </summary>
            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(List<CardInfo> starterDeck, AscensionSaveData __instance)
            {
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                {
                    // Each starter card is removed by name, one removal per list entry, so a card
                    // listed twice is removed twice.
                    foreach (CardInfo cardInfo in starterDeck)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName(cardInfo.name);
                    }
                    // Next, the side cards for the current count are removed: two PeltHare at 0,
                    // one Opossum and one PeltHare at 1, and one Opossum and one RingWorm above 1.
                    // These removals run even with No Pelts on, because NoPeltsChallenge's own
                    // postfix skips itself under Classic Deck.
                    if (__instance.numRunsSinceReachedFirstBoss == 0)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                    }
                    else if (__instance.numRunsSinceReachedFirstBoss == 1)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("Opossum");
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                    }
                    else if (__instance.numRunsSinceReachedFirstBoss > 1)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("Opossum");
                        __instance.currentRun.playerDeck.RemoveCardByName("RingWorm");
                    }
                    // Picks one four-card set. The first branch wins at count 0, or at any count
                    // when No Penalty is on, provided No Pelts is off. Each middle branch also
                    // requires No Pelts off, so with No Pelts on control always reaches the last
                    // branch. For example, count 3 gives Stoat_Talking, Opossum, Wolf and
                    // Bullfrog, while count 5 gives Stoat_Talking, two Wolf and Snapper.
                    if ((__instance.numRunsSinceReachedFirstBoss == 0 && !AscensionSaveData.Data.ChallengeIsActive(NoPeltsChallenge.ID)) || (AscensionSaveData.Data.ChallengeIsActive(NoPenaltyAssist.ID) && !AscensionSaveData.Data.ChallengeIsActive(NoPeltsChallenge.ID)))
                    {
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Stoat_Talking"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Stinkbug_Talking"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Wolf_Talking"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Bullfrog"));
                    }
                    else if (__instance.numRunsSinceReachedFirstBoss == 1 && !AscensionSaveData.Data.ChallengeIsActive(NoPeltsChallenge.ID))
                    {
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Stoat_Talking"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Stinkbug_Talking"));
                        // At count 1, CagedWolf takes the place of Wolf_Talking.
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("CagedWolf"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Bullfrog"));
                    }
                    else if (__instance.numRunsSinceReachedFirstBoss == 2 && !AscensionSaveData.Data.ChallengeIsActive(NoPeltsChallenge.ID))
                    {
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Stoat_Talking"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Stinkbug_Talking"));
                        // At count 2, a plain Wolf is used instead.
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Wolf"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Bullfrog"));
                    }
                    else if (__instance.numRunsSinceReachedFirstBoss == 3 && !AscensionSaveData.Data.ChallengeIsActive(NoPeltsChallenge.ID))
                    {
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Stoat_Talking"));
                        // At count 3, Opossum also replaces Stinkbug_Talking.
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Opossum"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Wolf"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Bullfrog"));
                    }
                    else if (__instance.numRunsSinceReachedFirstBoss > 3 || AscensionSaveData.Data.ChallengeIsActive(NoPeltsChallenge.ID))
                    {
                        // Counts above 3, or any count with No Pelts on, get two Wolf and a
                        // Snapper.
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Stoat_Talking"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Wolf"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Wolf"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("Snapper"));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the run's single starting totem top when a run is created.
        /// </summary>
        public static class SquirrelTotemAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Squirrel Totem";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("squirreltotem.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "You start with the Squirrel Totem Top.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("squirreltotem_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -10;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(SquirrelTotemAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(ref AscensionSaveData __instance)
            {
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                {
                    // With Bees also active the top is Tribe.Insect, otherwise Tribe.Squirrel.
                    // Both paths clear the list first, so exactly one top remains and any top
                    // NewRun gave is replaced.
                    if (AscensionSaveData.Data.ChallengeIsActive(Plugin.BeesAssist.ID))
                    {
                        __instance.currentRun.totemTops.Clear();
                        __instance.currentRun.totemTops.Add(Tribe.Insect);
                    }
                    else
                    {
                        __instance.currentRun.totemTops.Clear();
                        __instance.currentRun.totemTops.Add(Tribe.Squirrel);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the starting totem bottoms with three random strong abilities when a run is
        /// created.
        /// </summary>
        public static class OPTotemsAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "OP Totems";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("optotems.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Start with three random powerful totem bottoms.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("optotems_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -20;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(OPTotemsAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(ref AscensionSaveData __instance)
            {
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                {
                    List<Ability> abilities = new List<Ability>();
                    // Collects every ability that has the Part1Modular meta category and a power
                    // level of at least 3.
                    foreach (AbilityInfo abilityInfo in AbilityManager.AllAbilityInfos)
                    {
                        if (abilityInfo.metaCategories.Contains(AbilityMetaCategory.Part1Modular) && abilityInfo.powerLevel >= 3)
                        {
                            abilities.Add(abilityInfo.ability);
                        }
                    }
                    // Existing bottoms are cleared, then three abilities are picked with
                    // UnityEngine.Random, not with the run's seed. Each pick is removed from the
                    // pool, so the three always differ. Range(0, Count) excludes Count, which
                    // keeps the index in bounds; the pool needs at least three entries to fill all
                    // three slots.
                    __instance.currentRun.totemBottoms.Clear();
                    for (int i = 0; i < 3; i++)
                    {
                        int index = UnityEngine.Random.Range(0, abilities.Count);
                        __instance.currentRun.totemBottoms.Add(abilities[index]);
                        abilities.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the starting Rabbit Pelts with Wolf Pelts when a run is created.
        /// </summary>
        public static class BetterPeltsAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Better Pelts";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("betterpelts.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "You start with Wolf Pelts instead of Rabbit Pelts.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("betterpelts_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -10;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(BetterPeltsAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(AscensionSaveData __instance)
            {
                // Stands down when Best Pelts is on, since that postfix supplies golden pelts. It
                // also stands down under No Pelts or Classic Deck, which rewrite these cards
                // themselves.
                if (AscensionSaveData.Data.ChallengeIsActive(ID) && !AscensionSaveData.Data.ChallengeIsActive(Plugin.BestPeltsAssist.ID)
                    && !AscensionSaveData.Data.ChallengeIsActive(Plugin.NoPeltsChallenge.ID) && !AscensionSaveData.Data.ChallengeIsActive(Plugin.ClassicDeckAssist.ID))
                {
                    // Both PeltHare become PeltWolf at count 0, and at every count when No Penalty
                    // is on. NoPenaltyAssist's own postfix skips itself under Better Pelts, so the
                    // No Penalty case is handled here.
                    if (__instance.numRunsSinceReachedFirstBoss == 0 || AscensionSaveData.Data.ChallengeIsActive(NoPenaltyAssist.ID))
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltWolf"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltWolf"));
                    }
                    // At count 1 a single PeltHare becomes PeltWolf. This is a separate if, not an
                    // else-if, so with No Penalty on at count 1 both blocks run.
                    if (__instance.numRunsSinceReachedFirstBoss == 1)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltWolf"));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the starting Rabbit Pelts with Golden Pelts when a run is created.
        /// </summary>
        public static class BestPeltsAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Best Pelts";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("bestpelts.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "You start with Golden Pelts instead of Rabbit Pelts.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("bestpelts_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -20;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(BestPeltsAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(AscensionSaveData __instance)
            {
                // Better Pelts is not checked here. Better Pelts checks this ID instead, so with
                // both on only this postfix changes the pelts.
                if (AscensionSaveData.Data.ChallengeIsActive(ID) && !AscensionSaveData.Data.ChallengeIsActive(Plugin.NoPeltsChallenge.ID) && !AscensionSaveData.Data.ChallengeIsActive(Plugin.ClassicDeckAssist.ID))
                {
                    // Same count rules as BetterPeltsAssist, producing PeltGolden.
                    if (__instance.numRunsSinceReachedFirstBoss == 0 || AscensionSaveData.Data.ChallengeIsActive(NoPenaltyAssist.ID))
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltGolden"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltGolden"));
                    }
                    if (__instance.numRunsSinceReachedFirstBoss == 1)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("PeltHare");
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltGolden"));
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the side-card reduction that later runs receive, when a run is created.
        /// </summary>
        public static class NoPenaltyAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "No Penalty";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("nopenalty.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "There is no penalty for ending your runs early.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("nopenalty_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -10;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(NoPenaltyAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(AscensionSaveData __instance)
            {
                // Stands down under any of the four challenges that rewrite the side cards
                // themselves. Better Pelts, Best Pelts and Classic Deck read this ID and apply the
                // No Penalty case on their own.
                if (AscensionSaveData.Data.ChallengeIsActive(ID) && !AscensionSaveData.Data.ChallengeIsActive(NoPeltsChallenge.ID) && !AscensionSaveData.Data.ChallengeIsActive(BetterPeltsAssist.ID)
                    && !AscensionSaveData.Data.ChallengeIsActive(BestPeltsAssist.ID) && !AscensionSaveData.Data.ChallengeIsActive(ClassicDeckAssist.ID))
                {
                    // At count 1 the Opossum becomes a PeltHare. Above 1, both Opossum and
                    // RingWorm become PeltHare. Every count thus ends with two PeltHare, matching
                    // what the other classes here treat count 0 as holding. Count 0 needs no
                    // change.
                    if (__instance.numRunsSinceReachedFirstBoss == 1)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("Opossum");
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltHare"));
                    }
                    if (__instance.numRunsSinceReachedFirstBoss > 1)
                    {
                        __instance.currentRun.playerDeck.RemoveCardByName("Opossum");
                        __instance.currentRun.playerDeck.RemoveCardByName("RingWorm");
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltHare"));
                        __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltHare"));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the starter deck with three pelts when a run is created.
        /// </summary>
        public static class DraftingAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Drafting";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("drafting.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Three Rabbit Pelts replace your Starter Deck.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("drafting_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -10;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(DraftingAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(List<CardInfo> starterDeck, AscensionSaveData __instance)
            {
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                {
                    // Skipped under Classic Deck and No Pelts, both of which build their own
                    // starting cards.
                    if (!AscensionSaveData.Data.ChallengeIsActive(Plugin.ClassicDeckAssist.ID) && !AscensionSaveData.Data.ChallengeIsActive(Plugin.NoPeltsChallenge.ID))
                    {
                        // Only the starter cards are stripped, by name. The side cards handled by
                        // the other postfixes stay.
                        foreach (CardInfo cardInfo in starterDeck)
                        {
                            __instance.currentRun.playerDeck.RemoveCardByName(cardInfo.name);
                        }

                        // The pelt type follows Better Pelts first, then Best Pelts, then plain
                        // PeltHare. Here Better Pelts is checked before Best Pelts.
                        if (AscensionSaveData.Data.ChallengeIsActive(Plugin.BetterPeltsAssist.ID))
                        {
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltWolf"));
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltWolf"));
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltWolf"));
                        }
                        else if (AscensionSaveData.Data.ChallengeIsActive(Plugin.BestPeltsAssist.ID))
                        {
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltGolden"));
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltGolden"));
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltGolden"));
                        }
                        else
                        {
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltHare"));
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltHare"));
                            __instance.currentRun.playerDeck.AddCard(CardLoader.GetCardByName("PeltHare"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overrides the side-pile figurine when active.
        /// </summary>
        public static class BeesAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Bees";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("bees.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Bees replace your Squirrels.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("bees_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -20;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(BeesAssist));
            }

            /// <summary>
            /// Postfix on UpdateSidePileFigurine: after the original picks the figurine, this sets
            /// SidePileFigurine.Bee over it.
            /// </summary>
            [HarmonyPatch(typeof(Part1CardDrawPiles), "UpdateSidePileFigurine")]
            [HarmonyPostfix]
            public static void OnUpdateForBee(Part1CardDrawPiles __instance)
            {
                // Not applied when the base SubmergeSquirrels challenge is on, so that challenge's
                // figurine stays in place.
                if (AscensionSaveData.Data.ChallengeIsActive(ID) && !AscensionSaveData.Data.ChallengeIsActive(AscensionChallenge.SubmergeSquirrels))
                {
                    // SetSidePileFigurine is non-public, so it is found by reflection on the
                    // runtime type and invoked with the Bee value as its only argument.
                    MethodInfo method = __instance.GetType().GetMethod("SetSidePileFigurine", BindingFlags.NonPublic | BindingFlags.Instance);
                    method.Invoke(__instance, new object[]
                    {
                        SidePileFigurine.Bee
                    });
                }
            }
        }

        /// <summary>
        /// Sets the run's lives when a run is created.
        /// </summary>
        public static class ThreeCandlesAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Three Candles";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("threecandles.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "You have three lives.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("threecandles_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -40;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(ThreeCandlesAssist));
            }

            [HarmonyPatch(typeof(AscensionSaveData), "NewRun")]
            [HarmonyPostfix]
            public static void OnNewRun(AscensionSaveData __instance)
            {
                // Skipped when the base LessLives challenge is on, so that challenge's life count
                // stands.
                if (AscensionSaveData.Data.ChallengeIsActive(ID) && !AscensionSaveData.Data.ChallengeIsActive(AscensionChallenge.LessLives))
                {
                    // Chained assignment: playerLives gets 3 and the same value goes to
                    // maxPlayerLives, so the run starts at full lives.
                    __instance.currentRun.maxPlayerLives = __instance.currentRun.playerLives = 3;
                }
            }
        }

        /// <summary>
        /// Changes what DrawCopy supplies as the temporary mods of the copy it draws.
        /// </summary>
        public class PowerfulFecundityAssist
        {
            public static AscensionChallenge ID { get; private set; }

            public static void Register(Harmony harmony)
            {
                AscensionChallengeInfo challenge = ScriptableObject.CreateInstance<AscensionChallengeInfo>();
                challenge.title = "Powerful Fecundity";
                challenge.iconSprite = TextureHelper.GetImageAsSprite("powerfulfecundity.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.description = "Copies of cards with Fecundity still have Fecundity.";
                challenge.activatedSprite = TextureHelper.GetImageAsSprite("powerfulfecundity_active.png", TextureHelper.SpriteType.ChallengeIcon);
                challenge.pointValue = -30;
                ID = ChallengeManager.Add(PluginGuid, challenge).challengeType;
                harmony.PatchAll(typeof(PowerfulFecundityAssist));
            }

            /// <summary>
            /// Prefix on the getter of DrawCopy.CardToDrawTempMods, patched through
            /// MethodType.Getter because it is a property.
            /// </summary>
            [HarmonyPatch(typeof(DrawCopy), "CardToDrawTempMods", MethodType.Getter)]
            [HarmonyPrefix]
            public static bool OnFecundity(DrawCopy __instance, ref List<CardModificationInfo> __result)
            {
                // When active, the getter returns null in place of its own list, and returning
                // false skips the original getter body. Otherwise the original runs unchanged.
                if (AscensionSaveData.Data.ChallengeIsActive(ID))
                {
                    __result = null;
                    return false;
                }
                else
                    return true;
            }
        }
    }
}
