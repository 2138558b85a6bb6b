/*
 * Each added challenge is checked on its own by running the game classes that the plugin's patches
 * hook. PluginTest's static constructor runs Awake once, so the patches and registrations stay in
 * place for every test. The save data is fresh per test. Inside one test, though, every NewRun
 * call adds to the same activeChallenges. So a baseline is taken first, with no challenge named,
 * then the challenge is turned on, and any later NewRun(0) still runs with it.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Ascension;
using Xunit;

namespace MoreChallenges.Tests
{
    // One test a challenge, each through the patches as the game calls them
    public class ChallengeTests : PluginTest
    {
        [Fact]
        public void AwakeRegistersTheChallengesWithTheirIcons()
        {
            List<AscensionChallengeInfo> infos = ChallengeManager.NewInfos;
            // NewInfos keeps the order of ChallengeManager.Add calls, so this string fixes both
            // the registration order and each point value.
            Assert.Equal("No Pelts 10, All Sprinters 20, All Annoying 30, All Waterborne 30, Unfair Hand 40, Nuzlocke 50, Special Dagger -5, "
                + "Sorted Maps -5, Classic Deck -5, Squirrel Totem -10, Better Pelts -10, Best Pelts -20, No Penalty -10, Drafting -10, "
                + "Bees -20, OP Totems -20, Powerful Fecundity -30, Three Candles -40", string.Join(", ", infos.Select(x => x.title + " " + x.pointValue)));
            // Add gives each challenge the game's largest AscensionChallenge value plus one plus
            // the count so far. For a largest value M, the entries get M+1 to M+18. Every one is
            // outside the enum, and a repeated value would lower this count below 18.
            Assert.Equal(18, infos.Select(x => x.challengeType).Distinct().Count(x => !System.Enum.IsDefined(x)));
            // Texture2D.LoadImage takes the size from the PNG header, so 49 shows both icon files
            // were found and read as PNGs. A missing or non-PNG file would already have thrown in
            // Awake.
            Assert.All(infos, x => Assert.Equal(new[] { 49, 49 }, new[] { x.iconSprite.texture.width, x.activatedSprite.texture.height }));
        }

        [Fact]
        public void NoPeltsGivesAnOpossumAndRingWormForThePelts()
        {
            // DeckOf sorts names ordinally. The three cards NewRun always gives are here, with
            // Opossum and RingWorm where the pelts would be.
            Assert.Equal("FieldMouse Opossum Ouroboros RingWorm Stoat", DeckOf(NewRun(0, "No Pelts")));
        }

        [Theory]
        [InlineData("All Sprinters", Ability.Strafe)]
        [InlineData("All Annoying", Ability.BuffEnemy)]
        [InlineData("All Waterborne", Ability.Submerge)]
        public void DrawnCardsGainTheSigil(string challenge, Ability sigil)
        {
            // Checked before the challenge is on, so the sigil comes from the challenge and not
            // from the Stoat itself.
            Assert.False(Draw("Stoat").HasAbility(sigil));
            NewRun(0, challenge);
            Assert.True(Draw("Stoat").HasAbility(sigil));
        }

        [Fact]
        public void UnfairHandDrawsWithoutACardThatCostsNothing()
        {
            List<CardInfo> cards = new[] { "PeltHare", "Stoat", "Wolf", "Bullfrog", "Snapper" }.Select(CardLoader.GetCardByName).ToList();
            Deck fair = new Deck(cards);
            // With no challenge, ten one-card fair hands all give the PeltHare, the only card the
            // test treats as costing nothing.
            Assert.All(Enumerable.Range(0, 10), i => Assert.Equal("PeltHare", fair.GetFairHand(1)[0].name));
            NewRun(0, "Unfair Hand");
            Deck unfair = new Deck(cards);
            // Contains needs only one of ten draws to cost more than zero, so draws that still
            // pick the PeltHare don't fail it.
            Assert.Contains(Enumerable.Range(0, 10).Select(i => unfair.GetFairHand(1)[0]), x => x.cost > 0);
        }

        [Fact]
        public void NuzlockeRemovesADeadCardFromTheDeck()
        {
            RunState run = NewRun(0);
            Draw("Stoat").Die(false);
            // Without Nuzlocke a dead card stays in the deck.
            Assert.Contains(run.playerDeck.Cards, x => x.name == "Stoat");
            run = NewRun(0, "Nuzlocke");
            // An opponent's card dying leaves the player's deck as it is.
            new PlayableCard(CardLoader.GetCardByName("Stoat")) { OpponentCard = true }.Die(false);
            Assert.Contains(run.playerDeck.Cards, x => x.name == "Stoat");
            Draw("Stoat").Die(false);
            // The player's Stoat is gone, while both pelts stay.
            Assert.Equal("FieldMouse Ouroboros PeltHare PeltHare", DeckOf(run));
        }

        [Fact]
        public void SpecialDaggerReplacesThePliers()
        {
            Assert.Equal(new[] { "Pliers" }, NewRun(0).consumables);
            Assert.Equal(new[] { "SpecialDagger" }, NewRun(0, "Special Dagger").consumables);
        }

        [Fact]
        public void SortedMapsKeepsTheRegionsInOrder()
        {
            NewRun(0, "Sorted Maps");
            // Sorted Maps is still active for these ten new runs, and each must keep regions 0, 1,
            // 2 instead of a shuffled order.
            Assert.All(Enumerable.Range(0, 10), i => Assert.Equal(new[] { 0, 1, 2 }, NewRun(0).regionOrder));
        }

        [Fact]
        public void ClassicDeckReplacesTheStarterDeck()
        {
            Assert.Equal("Bullfrog Stinkbug_Talking Stoat_Talking Wolf_Talking", DeckOf(NewRun(0, "Classic Deck")));
        }

        [Fact]
        public void SquirrelTotemGivesTheSquirrelTotemTop()
        {
            Assert.Empty(NewRun(0).totemTops);
            Assert.Equal(new[] { Tribe.Squirrel }, NewRun(0, "Squirrel Totem").totemTops);
        }

        [Fact]
        public void OPTotemsGivesThreePowerfulModularTotemBottoms()
        {
            Assert.Empty(NewRun(0).totemBottoms);
            NewRun(0, "OP Totems");
            Ability[] powerful = { Ability.Sharp, Ability.DrawCopy, Ability.Deathtouch, Ability.TripleBlood };
            for (int i = 0; i < 20; i++)
            {
                // Each of twenty runs, with OP Totems still active, must hold three different
                // bottoms, all from the four powerful abilities.
                List<Ability> bottoms = NewRun(0).totemBottoms;
                Assert.Equal(3, bottoms.Distinct().Count());
                Assert.All(bottoms, x => Assert.Contains(x, powerful));
            }
        }

        [Fact]
        public void BetterPeltsGivesWolfPelts()
        {
            Assert.Equal("FieldMouse Ouroboros PeltWolf PeltWolf Stoat", DeckOf(NewRun(0, "Better Pelts")));
        }

        [Fact]
        public void BestPeltsGivesGoldenPelts()
        {
            Assert.Equal("FieldMouse Ouroboros PeltGolden PeltGolden Stoat", DeckOf(NewRun(0, "Best Pelts")));
        }

        [Fact]
        public void NoPenaltyKeepsThePeltsAfterAFailedRun()
        {
            // After one failed run the default deck has one pelt and an Opossum, while No Penalty
            // keeps both pelts.
            Assert.Equal("FieldMouse Opossum Ouroboros PeltHare Stoat", DeckOf(NewRun(1)));
            Assert.Equal("FieldMouse Ouroboros PeltHare PeltHare Stoat", DeckOf(NewRun(1, "No Penalty")));
        }

        [Fact]
        public void DraftingReplacesTheStarterDeckWithThreePelts()
        {
            // All five cards are PeltHare, so the three fixed starters are replaced too.
            Assert.Equal("PeltHare PeltHare PeltHare PeltHare PeltHare", DeckOf(NewRun(0, "Drafting")));
        }

        [Fact]
        public void BeesShowTheBeeFigurine()
        {
            Assert.Equal(SidePileFigurine.Squirrel, Figurine());
            NewRun(0, "Bees");
            Assert.Equal(SidePileFigurine.Bee, Figurine());
        }

        [Fact]
        public void PowerfulFecundityCopiesKeepFecundity()
        {
            // By default the copy made by DrawCopy doesn't itself carry DrawCopy.
            Assert.False(new DrawCopy(Draw("FieldMouse")).CreateDrawnCard().HasAbility(Ability.DrawCopy));
            NewRun(0, "Powerful Fecundity");
            Assert.True(new DrawCopy(Draw("FieldMouse")).CreateDrawnCard().HasAbility(Ability.DrawCopy));
        }

        [Fact]
        public void ThreeCandlesGivesThreeLives()
        {
            Assert.Equal(2, NewRun(0).maxPlayerLives);
            RunState run = NewRun(0, "Three Candles");
            Assert.Equal(new[] { 3, 3 }, new[] { run.playerLives, run.maxPlayerLives });
        }
    }
}
