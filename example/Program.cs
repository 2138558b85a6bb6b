// The host's part: loads the plugin as BepInEx and Unity do, lists the challenges as the challenge screen does,
// starts a run with the challenges named on the command line and plays the start of a battle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DiskCardGame;
using InscryptionAPI.Ascension;
using MoreChallenges;

namespace Example
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Constructing Plugin first runs the BaseUnityPlugin constructor, which sets the
            // plugin folder and the log. Awake is private, so it is called through reflection, and
            // it runs before anything below reads ChallengeManager.NewInfos.
            typeof(Plugin).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Plugin(), null);

            Console.WriteLine("{0} challenges:", ChallengeManager.NewInfos.Count);
            foreach (AscensionChallengeInfo info in ChallengeManager.NewInfos)
            {
                Console.WriteLine("  {0} ({1} points): {2} Icons {3}x{4} and {5}x{6}.", info.title, info.pointValue, info.description,
                    info.iconSprite.texture.width, info.iconSprite.texture.height, info.activatedSprite.texture.width, info.activatedSprite.texture.height);
            }

            AscensionSaveData data = AscensionSaveData.Data;
            // The loop uses an index because --failed-runs takes the next argument as its number.
            // For example, "--failed-runs 2 LessLives" records 2 failed runs, so NewRun deals
            // Opossum and RingWorm instead of pelts and gives one life. A --failed-runs with
            // nothing after it throws.
            for (int i = 0; i < args.Length; i++)
            {
                // A plugin challenge's title is tried before the game's enum names. Naming a
                // challenge twice adds it twice, and GetNumChallengesOfTypeActive counts both.
                AscensionChallengeInfo info = ChallengeManager.NewInfos.Find(x => x.title == args[i]);
                if (args[i] == "--failed-runs")
                    data.numRunsSinceReachedFirstBoss = int.Parse(args[++i]);
                else if (info != null)
                    data.activeChallenges.Add(info.challengeType);
                else if (Enum.GetNames(typeof(AscensionChallenge)).Contains(args[i]))
                    data.activeChallenges.Add(Enum.Parse<AscensionChallenge>(args[i]));
                else
                {
                    // An unknown name ends the program with 1 before any run starts.
                    Console.Error.WriteLine("No such challenge: " + args[i]);
                    return 1;
                }
            }

            data.NewRun(new List<CardInfo> { CardLoader.GetCardByName("Stoat"), CardLoader.GetCardByName("FieldMouse"), CardLoader.GetCardByName("Ouroboros") });
            RunState run = data.currentRun;
            Console.WriteLine("Deck: " + string.Join(", ", run.playerDeck.Cards.Select(x => x.name)));
            Console.WriteLine("Consumables: " + string.Join(", ", run.consumables));
            Console.WriteLine("Region order: " + string.Join(", ", run.regionOrder));
            Console.WriteLine("Totem tops: " + string.Join(", ", run.totemTops));
            Console.WriteLine("Totem bottoms: " + string.Join(", ", run.totemBottoms));
            Console.WriteLine("Lives: {0} of {1}", run.playerLives, run.maxPlayerLives);

            PlayerHand hand = new PlayerHand();
            // A new Deck copies the list and starts its seed at 0, so the same deck always deals
            // the same hand. With fewer than two failed runs, the first card is a PeltHare because
            // it costs nothing, and the next two are drawn with seeds 0 and 1.
            foreach (CardInfo card in new Deck(run.playerDeck.Cards).GetFairHand(3))
            {
                hand.AddCardToHand(new PlayableCard(card));
            }
            foreach (PlayableCard card in hand.CardsInHand)
            {
                Console.WriteLine("In hand: {0}, costs {1}, sigils: {2}", card.Info.name, card.Info.cost, Sigils(card));
            }
            Part1CardDrawPiles drawPiles = new Part1CardDrawPiles();
            // The figurine is read after this call, so any change a patch makes to it shows in the
            // next line.
            drawPiles.UpdateSidePileFigurine();
            Console.WriteLine("Side pile figurine: " + drawPiles.Figurine);
            CardInfo fecundity = run.playerDeck.Cards.Find(x => x.HasAbility(Ability.DrawCopy));
            if (fecundity != null)
            {
                // The copy gets the mods that negate DrawCopy, so Sigils leaves DrawCopy off it
                // unless a patch changes those mods.
                PlayableCard copy = new DrawCopy(new PlayableCard(fecundity)).CreateDrawnCard();
                Console.WriteLine("Copy of {0}, sigils: {1}", copy.Info.name, Sigils(copy));
            }
            // Die has an empty body in the stub, so any change in the deck printed next comes from
            // code patched onto it.
            hand.CardsInHand[0].Die(false);
            Console.WriteLine("{0} died. Deck: {1}", hand.CardsInHand[0].Info.name, string.Join(", ", run.playerDeck.Cards.Select(x => x.name)));
            return 0;
        }

        private static string Sigils(PlayableCard card)
        {
            // Checks each Ability value through PlayableCard.HasAbility, so temporary mods that
            // add or negate a sigil count. A card with no sigils gives an empty string.
            return string.Join(", ", Enum.GetValues<Ability>().Where(card.HasAbility));
        }
    }
}
