/*
 * Turns decklist JSON in the { "data": [ ... ] } shape into Deck objects through
 * Deck.FromNrdbDeckModel and checks the result. One test imports every JSON file in a repository
 * folder and compares name, identity type and per-code card counts with the file. It then expects
 * one supported corp deck and one supported runner deck. The other test checks that an unknown
 * card code makes the import return null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Netrunner.Engine;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Netrunner.Tests
{
    public class DeckImportTests
    {
        // Reads a decklist answer as ImportDeckDialog.Update does.
        static Deck Import(string answer)
        {
            // Only the first entry of the data array is converted; any others are ignored.
            var decks = (JArray)JObject.Parse(answer)["data"];
            return Deck.FromNrdbDeckModel(decks.First().ToObject<NrdbDeckModel>(), MatchDriver.Database);
        }

        [Fact]
        public void StandInDecklistsImportAsSupportedDecks()
        {
            var repository = new DeckRepository(MatchDriver.Database);
            foreach (var file in Directory.GetFiles(MatchDriver.RepoPath("stubs", "NetrunnerDb", "decklists"), "*.json"))
            {
                var decklist = JObject.Parse(File.ReadAllText(file));
                // Each file must be named after its own id field.
                Assert.Equal(Path.GetFileNameWithoutExtension(file), (string)decklist["id"]);

                // The file holds one bare decklist, so it is wrapped in a data array to go through
                // the same path as a full answer.
                var deck = Import("{\"data\":[" + File.ReadAllText(file) + "]}");

                Assert.NotNull(deck);
                Assert.Equal((string)decklist["name"], deck.Name);
                Assert.Equal(CardType.Identity, deck.Identity.Type);
                // Counts are compared per card code. The title list is mapped back to codes and
                // grouped, and both sides are ordered by code, so listing order does not matter.
                Assert.Equal(decklist["cards"].ToObject<Dictionary<string, int>>().OrderBy(p => p.Key),
                    deck.GetTitleList().Select(t => MatchDriver.Database.GetCardInfoFromName(t).IdString)
                        .GroupBy(c => c).Select(g => new KeyValuePair<string, int>(g.Key, g.Count())).OrderBy(p => p.Key));
                repository.AddDeck(deck);
            }
            repository.RefreshSupportedDecks();

            var corp = Assert.Single(repository.CorpDecks);
            var runner = Assert.Single(repository.RunnerDecks);
            Assert.Equal("Jinteki: Restoring Humanity", corp.Identity.Title);
            Assert.Equal("René \"Loup\" Arcemont: Party Animal", runner.Identity.Title);
            Assert.True(corp.IsSupported && runner.IsSupported);
        }

        [Fact]
        public void ADecklistWithACodeNotInTheCardDataIsInvalid()
        {
            Assert.NotNull(Import("{\"data\":[{\"name\":\"Known\",\"cards\":{\"30043\":1,\"30075\":3}}]}"));
            // The same list with one code swapped for one missing from the card data must import
            // as null.
            Assert.Null(Import("{\"data\":[{\"name\":\"Unknown\",\"cards\":{\"30043\":1,\"99999\":3}}]}"));
        }
    }
}
