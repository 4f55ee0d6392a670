/*
 * Builds decks from two sources: a text list (an optional "$name" line, an identity title, then
 * "count title" lines) and an imported model mapping card ID strings to copy counts. Both paths
 * look cards up in a CardDatabase and expand each count into repeated entries in NonIdCards.
 * Either path returns null as soon as a line or entry fails a check. A deck that comes back
 * therefore has an identity card, and every other card is a non-identity card of that identity's
 * side.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Deck
{
    public string Name;
    public string Filename;
    public CardInfo Identity;
    public List<CardInfo> NonIdCards = new List<CardInfo>();
    public bool IsSupported;

    /// <summary>
    /// The identity's title comes first, then one title per copy in NonIdCards, so three copies of
    /// a card give three entries.
    /// </summary>
    public List<string> GetTitleList()
    {
        var titles = new List<string> { Identity.Title };
        titles.AddRange(NonIdCards.Select(c => c.Title));
        return titles;
    }

    public static Deck Parse(string text, CardDatabase db)
    {
        // Trim also drops the '\r' left by Windows line endings, and blank lines are removed so
        // they never count as card lines.
        var lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        var deck = new Deck();

        // A leading "$Built to Last" line names the deck "Built to Last"; without such a line Name
        // stays null.
        if (lines.Count > 0 && lines[0].StartsWith("$"))
        {
            deck.Name = lines[0].Substring(1).Trim();
            lines.RemoveAt(0);
        }

        // Empty text, or text holding only the name line, gives null.
        if (lines.Count == 0)
        {
            return null;
        }

        deck.Identity = db.GetCardInfoFromName(CardTitleUtils.ReplaceNonstandardPunctuation(lines[0]));
        if (deck.Identity == null || deck.Identity.Type != CardType.Identity)
        {
            return null;
        }

        foreach (var line in lines.Skip(1))
        {
            // Each card line is "count title": "3 Hedge Fund" gives count 3 and title "Hedge
            // Fund". A line with no space, a count that is not a number, or a count below 1
            // rejects the whole deck.
            var space = line.IndexOf(' ');
            if (space <= 0 || !int.TryParse(line.Substring(0, space), out var count) || count < 1)
            {
                return null;
            }

            var card = db.GetCardInfoFromName(CardTitleUtils.ReplaceNonstandardPunctuation(line.Substring(space + 1).Trim()));
            // An unknown title, a second identity or a card of the other side rejects the deck.
            if (card == null || card.Type == CardType.Identity || card.Side != deck.Identity.Side)
            {
                return null;
            }

            // Repeated lines for the same title add up, since each line appends its own copies.
            deck.NonIdCards.AddRange(Enumerable.Repeat(card, count));
        }

        return deck;
    }

    public static Deck FromNrdbDeckModel(NrdbDeckModel model, CardDatabase db)
    {
        var deck = new Deck();
        deck.Name = model.name;
        // The name comes from the local time to the second, so two imports within the same second
        // get the same Filename.
        deck.Filename = $"ImportedDeck_{DateTime.Now:yyyyMMdd_HHmmss}";

        var cards = new List<CardInfo>();
        foreach (var entry in model.cards)
        {
            CardInfo card = null;
            // A key that is not a decimal number is treated like an unknown ID and rejects the
            // deck.
            if (int.TryParse(entry.Key, out var id))
            {
                card = db.GetCardInfoFromId(id);
            }

            if (card == null || entry.Value < 1)
            {
                return null;
            }

            cards.AddRange(Enumerable.Repeat(card, entry.Value));
        }

        // The identity is counted like any card, so an identity listed with a count of 2 yields
        // two entries and fails this check.
        var identities = cards.Where(c => c.Type == CardType.Identity).ToList();
        if (identities.Count != 1)
        {
            return null;
        }

        deck.Identity = identities[0];
        deck.NonIdCards = cards.Where(c => c.Type != CardType.Identity).ToList();
        if (deck.NonIdCards.Any(c => c.Side != deck.Identity.Side))
        {
            return null;
        }

        return deck;
    }
}
