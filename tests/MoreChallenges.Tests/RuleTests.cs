/*
 * Checks how challenges combine: the pelt challenges against each other and against Drafting and
 * Classic Deck, the decks after failed runs, and the added challenges next to the game's own
 * LessConsumables, LessLives and SubmergeSquirrels.
 */
using DiskCardGame;
using Xunit;

namespace MoreChallenges.Tests
{
    // How the challenges give way to each other, to the game's own challenges and to failed runs
    public class RuleTests : PluginTest
    {
        /// <summary>
        /// Classic Deck at zero failed runs. It is also the result when Classic Deck meets Better
        /// Pelts, Best Pelts or Drafting, and with No Penalty after two failed runs.
        /// </summary>
        private const string Classic = "Bullfrog Stinkbug_Talking Stoat_Talking Wolf_Talking";
        /// <summary>
        /// This deck wins over Better Pelts, Best Pelts and Drafting, and stays the same after one
        /// or two failed runs.
        /// </summary>
        private const string NoPelts = "FieldMouse Opossum Ouroboros RingWorm Stoat";

        /// <summary>
        /// Best Pelts wins over Better Pelts, and Drafting fills all five slots with whichever pelt
        /// is chosen. Failed runs change Classic Deck step by step. After one, Wolf_Talking becomes
        /// CagedWolf; after two, Wolf; after three, Stinkbug_Talking also becomes Opossum. After
        /// four, the deck equals Classic Deck with No Pelts.
        /// </summary>
        [Theory]
        [InlineData(0, "Best Pelts,Better Pelts", "FieldMouse Ouroboros PeltGolden PeltGolden Stoat")]
        [InlineData(0, "No Pelts,Better Pelts", NoPelts)]
        [InlineData(0, "No Pelts,Best Pelts", NoPelts)]
        [InlineData(0, "No Pelts,Drafting", NoPelts)]
        [InlineData(0, "Better Pelts,Drafting", "PeltWolf PeltWolf PeltWolf PeltWolf PeltWolf")]
        [InlineData(0, "Best Pelts,Drafting", "PeltGolden PeltGolden PeltGolden PeltGolden PeltGolden")]
        [InlineData(0, "Classic Deck,No Pelts", "Snapper Stoat_Talking Wolf Wolf")]
        [InlineData(0, "Classic Deck,Better Pelts", Classic)]
        [InlineData(0, "Classic Deck,Best Pelts", Classic)]
        [InlineData(0, "Classic Deck,Drafting", Classic)]
        [InlineData(1, "No Pelts", NoPelts)]
        [InlineData(2, "No Pelts", NoPelts)]
        [InlineData(1, "Better Pelts", "FieldMouse Opossum Ouroboros PeltWolf Stoat")]
        [InlineData(2, "No Penalty", "FieldMouse Ouroboros PeltHare PeltHare Stoat")]
        [InlineData(1, "Classic Deck", "Bullfrog CagedWolf Stinkbug_Talking Stoat_Talking")]
        [InlineData(2, "Classic Deck", "Bullfrog Stinkbug_Talking Stoat_Talking Wolf")]
        [InlineData(3, "Classic Deck", "Bullfrog Opossum Stoat_Talking Wolf")]
        [InlineData(4, "Classic Deck", "Snapper Stoat_Talking Wolf Wolf")]
        [InlineData(2, "Classic Deck,No Penalty", Classic)]
        public void StarterDeck(int failedRuns, string challenges, string deck)
        {
            // The titles are split on bare commas, so each must match a registered title or enum
            // name exactly.
            Assert.Equal(deck, DeckOf(NewRun(failedRuns, challenges.Split(','))));
        }

        [Fact]
        public void SpecialDaggerKeepsThePliersWhereLessConsumablesIsActiveTwice()
        {
            Assert.Equal(new[] { "SpecialDagger" }, NewRun(0, "Special Dagger", "LessConsumables").consumables);
            // This second run adds LessConsumables again while Special Dagger is still on, so
            // LessConsumables is now active twice and the Pliers come back.
            Assert.Equal(new[] { "Pliers" }, NewRun(0, "LessConsumables").consumables);
        }

        [Fact]
        public void ThreeCandlesGivesWayToLessLives()
        {
            // LessLives wins, leaving one life even with Three Candles on.
            Assert.Equal(1, NewRun(0, "Three Candles", "LessLives").playerLives);
        }

        [Fact]
        public void SquirrelTotemWithBeesGivesTheInsectTotemTop()
        {
            Assert.Equal(new[] { Tribe.Insect }, NewRun(0, "Squirrel Totem", "Bees").totemTops);
        }

        [Fact]
        public void BeesGiveWayToSubmergeSquirrels()
        {
            NewRun(0, "Bees", "SubmergeSquirrels");
            // With SubmergeSquirrels also on, the side pile keeps the Squirrel figurine.
            Assert.Equal(SidePileFigurine.Squirrel, Figurine());
        }

        [Fact]
        public void NuzlockeKeepsAnUnkillableCard()
        {
            RunState run = NewRun(0, "Nuzlocke");
            Draw("Ouroboros").Die(false);
            // Under Nuzlocke, Ouroboros stays in the deck after Die.
            Assert.Contains(run.playerDeck.Cards, x => x.name == "Ouroboros");
        }
    }
}
