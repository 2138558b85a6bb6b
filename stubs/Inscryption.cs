// Stand-in for Inscryption, the game (Kaycee's Mod): the DiskCardGame types that the plugin, its start and
// the other stand-ins use, doing just the game's part that a new run and the start of a battle need.
// The methods the plugin patches are kept from being inlined, so that its patches always run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Holds only None and three of the game's many challenges, so a name the host parses as an
    /// enum must be one of these.
    /// </summary>
    public enum AscensionChallenge
    {
        None,
        LessConsumables,
        LessLives,
        SubmergeSquirrels
    }

    /// <summary>
    /// Holds only ten of the game's many abilities, so Sigils in the host can list no others.
    /// </summary>
    public enum Ability
    {
        Reach,
        Strafe,
        BuffEnemy,
        DebuffEnemy,
        Submerge,
        Sharp,
        DrawCopy,
        DrawCopyOnDeath,
        Deathtouch,
        TripleBlood
    }

    public enum AbilityMetaCategory
    {
        Part1Rulebook,
        Part1Modular
    }

    public enum Tribe
    {
        Squirrel,
        Insect
    }

    public enum SidePileFigurine
    {
        Squirrel,
        Bee
    }

    public class AscensionChallengeInfo : ScriptableObject
    {
        public string title;
        public string description;
        public Sprite iconSprite;
        public Sprite activatedSprite;
        public int pointValue;
        public AscensionChallenge challengeType;
    }

    public class AscensionSaveData
    {
        public static AscensionSaveData Data = new AscensionSaveData();

        public List<AscensionChallenge> activeChallenges = new List<AscensionChallenge>();
        public int numRunsSinceReachedFirstBoss;
        public RunState currentRun;

        public bool ChallengeIsActive(AscensionChallenge challenge)
        {
            return activeChallenges.Contains(challenge);
        }

        public int GetNumChallengesOfTypeActive(AscensionChallenge challenge)
        {
            return activeChallenges.Count(x => x == challenge);
        }

        // The starter deck and two Rabbit Pelts, which runs that did not reach the first boss turn into worse cards
        public void NewRun(List<CardInfo> starterDeck)
        {
            currentRun = new RunState();
            List<string> cards = starterDeck.Select(x => x.name).ToList();
            if (numRunsSinceReachedFirstBoss == 0)
                cards.AddRange(new[] { "PeltHare", "PeltHare" });
            else if (numRunsSinceReachedFirstBoss == 1)
                cards.AddRange(new[] { "PeltHare", "Opossum" });
            else
                cards.AddRange(new[] { "Opossum", "RingWorm" });
            foreach (string name in cards)
            {
                currentRun.playerDeck.AddCard(CardLoader.GetCardByName(name));
            }
            currentRun.consumables.Add("Pliers");
            for (int i = currentRun.regionOrder.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                int region = currentRun.regionOrder[i];
                currentRun.regionOrder[i] = currentRun.regionOrder[j];
                currentRun.regionOrder[j] = region;
            }
            currentRun.maxPlayerLives = currentRun.playerLives = ChallengeIsActive(AscensionChallenge.LessLives) ? 1 : 2;
        }
    }

    public class RunState
    {
        public DeckInfo playerDeck = new DeckInfo();
        public List<string> consumables = new List<string>();
        public int[] regionOrder = { 0, 1, 2 };
        public List<Tribe> totemTops = new List<Tribe>();
        public List<Ability> totemBottoms = new List<Ability>();
        public int playerLives;
        public int maxPlayerLives;
    }

    public class DeckInfo
    {
        public List<CardInfo> Cards { get; } = new List<CardInfo>();

        public void AddCard(CardInfo card)
        {
            Cards.Add(card);
        }

        public void RemoveCard(CardInfo card)
        {
            Cards.Remove(card);
        }

        public void RemoveCardByName(string name)
        {
            RemoveCard(Cards.Find(x => x.name == name));
        }
    }

    public class CardInfo
    {
        public string name;
        public int cost;
        public List<Ability> abilities = new List<Ability>();

        public bool HasAbility(Ability ability)
        {
            return abilities.Contains(ability);
        }
    }

    public class CardModificationInfo
    {
        public List<Ability> abilities = new List<Ability>();
        public List<Ability> negateAbilities = new List<Ability>();

        public CardModificationInfo()
        {
        }

        public CardModificationInfo(Ability ability)
        {
            abilities.Add(ability);
        }
    }

    public static class CardLoader
    {
        private static readonly CardInfo[] AllData =
        {
            Card("PeltHare", 0), Card("PeltWolf", 0), Card("PeltGolden", 0), Card("CagedWolf", 0),
            Card("Opossum", 1), Card("RingWorm", 1), Card("Stoat", 1), Card("Stoat_Talking", 1),
            Card("Stinkbug_Talking", 1, Ability.DebuffEnemy), Card("Bullfrog", 1, Ability.Reach),
            Card("Wolf", 2), Card("Wolf_Talking", 2), Card("Snapper", 2),
            Card("FieldMouse", 2, Ability.DrawCopy), Card("Ouroboros", 2, Ability.DrawCopyOnDeath)
        };

        public static CardInfo GetCardByName(string name)
        {
            CardInfo card = Array.Find(AllData, x => x.name == name);
            return Card(card.name, card.cost, card.abilities.ToArray());
        }

        private static CardInfo Card(string name, int cost, params Ability[] abilities)
        {
            return new CardInfo { name = name, cost = cost, abilities = new List<Ability>(abilities) };
        }
    }

    public class AbilityInfo : ScriptableObject
    {
        public Ability ability;
        public int powerLevel;
        public List<AbilityMetaCategory> metaCategories;
    }

    public static class AbilitiesUtil
    {
        public static readonly AbilityInfo[] AllData =
        {
            Info(Ability.Reach, 1, AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular),
            Info(Ability.Strafe, 1, AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular),
            Info(Ability.BuffEnemy, -1, AbilityMetaCategory.Part1Rulebook),
            Info(Ability.DebuffEnemy, 2, AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular),
            Info(Ability.Submerge, 2, AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular),
            Info(Ability.Sharp, 3, AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular),
            Info(Ability.DrawCopy, 3, AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular),
            Info(Ability.DrawCopyOnDeath, 4, AbilityMetaCategory.Part1Rulebook),
            Info(Ability.Deathtouch, 4, AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular),
            Info(Ability.TripleBlood, 3, AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular)
        };

        private static AbilityInfo Info(Ability ability, int powerLevel, params AbilityMetaCategory[] metaCategories)
        {
            return new AbilityInfo { ability = ability, powerLevel = powerLevel, metaCategories = metaCategories.ToList() };
        }
    }

    public class PlayableCard
    {
        private readonly List<CardModificationInfo> temporaryMods = new List<CardModificationInfo>();

        public PlayableCard(CardInfo info)
        {
            Info = info;
        }

        public CardInfo Info { get; private set; }

        public bool OpponentCard { get; set; }

        public void AddTemporaryMod(CardModificationInfo mod)
        {
            temporaryMods.Add(mod);
        }

        public bool HasAbility(Ability ability)
        {
            return (Info.HasAbility(ability) || temporaryMods.Exists(x => x.abilities.Contains(ability)))
                && !temporaryMods.Exists(x => x.negateAbilities.Contains(ability));
        }

        // Taking the card off the board and what its death sets off are the game's, not here
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Die(bool wasSacrifice)
        {
        }
    }

    public class PlayerHand
    {
        public List<PlayableCard> CardsInHand { get; } = new List<PlayableCard>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCardToHand(PlayableCard card)
        {
            CardsInHand.Add(card);
        }
    }

    public class Deck
    {
        private List<CardInfo> cards;
        private int randomSeed;

        public Deck(List<CardInfo> cards)
        {
            this.cards = new List<CardInfo>(cards);
        }

        // The existing hand, a card that costs nothing where the deck has one, then random cards
        public List<CardInfo> GetFairHand(int numCards, bool includeTier0Card = true, List<CardInfo> existingHand = null)
        {
            List<CardInfo> hand = existingHand == null ? new List<CardInfo>() : new List<CardInfo>(existingHand);
            List<CardInfo> rest = cards.FindAll(x => !hand.Contains(x));
            CardInfo free = rest.Find(x => x.cost == 0);
            if (includeTier0Card && free != null && hand.Count < numCards)
            {
                hand.Add(free);
                rest.Remove(free);
            }
            while (hand.Count < numCards && rest.Count > 0)
            {
                CardInfo card = rest[SeededRandom.Range(0, rest.Count, randomSeed++)];
                hand.Add(card);
                rest.Remove(card);
            }
            return hand;
        }
    }

    public static class SeededRandom
    {
        public static int Range(int min, int max, int seed)
        {
            return new System.Random(seed).Next(min, max);
        }
    }

    public class Part1CardDrawPiles
    {
        public SidePileFigurine Figurine { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSidePileFigurine()
        {
            SetSidePileFigurine(SidePileFigurine.Squirrel);
        }

        private void SetSidePileFigurine(SidePileFigurine figurine)
        {
            Figurine = figurine;
        }
    }

    // Fecundity: the card draws a copy of itself, which does not have Fecundity
    public class DrawCopy
    {
        public DrawCopy(PlayableCard card)
        {
            Card = card;
        }

        public PlayableCard Card { get; private set; }

        protected List<CardModificationInfo> CardToDrawTempMods
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                CardModificationInfo mod = new CardModificationInfo();
                mod.negateAbilities.Add(Ability.DrawCopy);
                return new List<CardModificationInfo> { mod };
            }
        }

        public PlayableCard CreateDrawnCard()
        {
            PlayableCard copy = new PlayableCard(CardLoader.GetCardByName(Card.Info.name));
            List<CardModificationInfo> mods = CardToDrawTempMods;
            if (mods != null)
                mods.ForEach(copy.AddTemporaryMod);
            return copy;
        }
    }
}

// Pixelplacement, the tweening library the game uses: the plugin imports it and calls nothing of it
namespace Pixelplacement
{
    public class Tween
    {
    }
}
