/*
 * Adds a deck to the repository, refreshes its supported list and, where the platform allows
 * saving, writes the deck as a text file in a per-side folder under streaming assets.
 */
using UnityEngine;
using System.Linq;
using System.IO;
using System.Collections.Generic;

class DeckSaving
{
    public static void AddAndSaveDeck(Deck deck, DeckRepository deckRepository)
    {
        // The repository is updated before the platform check, so the deck is added and the list
        // refreshed even when nothing is written to disk.
        deckRepository.AddDeck(deck);
        deckRepository.RefreshSupportedDecks();

        // Only save if not on WebGL.
        if (UnityUtilities.PlatformSupportsSaving())
        {
            // saving code
            string side = deck.Identity.Side == PlayerSide.Runner ? "Runner" : "Corp";
            string filename = Path.Combine(UnityEngine.Application.streamingAssetsPath, "Decks", side, $"{deck.Filename}.txt");

            List<string> lines = new();
            if (deck.Name != null)
            {
                // A leading dollar sign marks the name line; the identity title follows, then one
                // count-and-title line per card.
                lines.Add($"${deck.Name}");
            }
            lines.Add(deck.Identity.Title);

            // Cards are grouped by title, and groups are ordered by the first card's type, then by
            // title; three copies of a card titled X become the line "3 X".
            IEnumerable<IGrouping<string, CardInfo>> groupedCards = deck.NonIdCards.GroupBy(c => c.Title).OrderBy(g => g.First().Type).ThenBy(g => g.First().Title);
            foreach (IGrouping<string, CardInfo> grouping in groupedCards)
            {
                lines.Add($"{grouping.Count()} {grouping.Key}");
            }

            File.WriteAllLines(filename, lines.ToArray());
        }
    }
}
