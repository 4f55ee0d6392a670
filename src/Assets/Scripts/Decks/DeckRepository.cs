/*
 * Keeps loaded decks in two lists split by identity side. The lists are filled from built-in
 * starter texts and from .txt files in given folders, all parsed by Deck.Parse. Each loading
 * method ends with RefreshSupportedDecks, which sets IsSupported on every deck from the card
 * database. A deck passed straight to AddDeck keeps its current flag until the next refresh. Name
 * lookups search runner decks before corp decks and return the first match.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class DeckRepository
{
    /// <summary>
    /// Each entry is deck text in Deck.Parse's format; its "$" line supplies the Name, which
    /// AddStarterDecks also uses as the Filename.
    /// </summary>
    private static readonly string[] StarterDecks =
    {
        "$Built to Last\n" +
        "Weyland Consortium: Built to Last\n" +
        "1 Above the Law\n" +
        "3 Offworld Office\n" +
        "3 Orbital Superiority\n" +
        "1 Send a Message\n" +
        "1 Superconducting Hub\n" +
        "3 Regolith Mining License\n" +
        "2 Clearinghouse\n" +
        "3 Ballista\n" +
        "2 Pharos\n" +
        "3 Palisade\n" +
        "3 Ping\n" +
        "3 Tithe\n" +
        "3 Whitespace\n" +
        "3 Hedge Fund\n" +
        "2 Government Subsidy\n" +
        "3 Predictive Planogram\n" +
        "1 Malapert Data Vault\n",

        "$Versatile Smuggler\n" +
        "Zahya Sadeghi: Versatile Smuggler\n" +
        "2 Creative Commission\n" +
        "3 Jailbreak\n" +
        "2 Mutual Favor\n" +
        "3 Overclock\n" +
        "3 Sure Gamble\n" +
        "2 Tread Lightly\n" +
        "1 Docklands Pass\n" +
        "2 Pennyshaver\n" +
        "2 T400 Memory Diamond\n" +
        "3 Carmen\n" +
        "3 Marjanah\n" +
        "2 Mayfly\n" +
        "2 Unity\n" +
        "2 Red Team\n" +
        "3 Smartware Distributor\n" +
        "3 Telework Contract\n" +
        "2 Verbal Plasticity\n",
    };

    private readonly CardDatabase mCardDatabase;

    public List<Deck> RunnerDecks = new List<Deck>();
    public List<Deck> CorpDecks = new List<Deck>();

    public DeckRepository(CardDatabase cardDatabase)
    {
        mCardDatabase = cardDatabase;
    }

    public void AddStarterDecks()
    {
        foreach (var text in StarterDecks)
        {
            // Deck.Parse returns null on any bad line and the result is used unchecked here, so
            // each starter text must parse against the loaded card database.
            var deck = Deck.Parse(text, mCardDatabase);
            deck.Filename = deck.Name;
            AddDeck(deck);
        }

        RefreshSupportedDecks();
    }

    public void ScanForDecksInPaths(string[] paths)
    {
        foreach (var path in paths.Where(Directory.Exists))
        {
            // Folders that do not exist are skipped. Only .txt files are read, sorted by path, so
            // decks are added in a stable order.
            foreach (var file in Directory.GetFiles(path, "*.txt").OrderBy(f => f))
            {
                var deck = Deck.Parse(File.ReadAllText(file), mCardDatabase);
                if (deck == null)
                {
                    Debug.LogWarning($"Could not read deck {file}");
                    continue;
                }

                // The file name without extension becomes Filename, and also Name when the text
                // has no "$" line: "Aggro.txt" without one is listed as "Aggro".
                deck.Filename = Path.GetFileNameWithoutExtension(file);
                deck.Name = deck.Name ?? deck.Filename;
                AddDeck(deck);
            }
        }

        RefreshSupportedDecks();
    }

    public void AddDeck(Deck deck)
    {
        // Deck defines no equality of its own, so Contains compares references: the same instance
        // is never added twice, but two decks parsed from identical text are both kept.
        var decks = deck.Identity.Side == PlayerSide.Runner ? RunnerDecks : CorpDecks;
        if (!decks.Contains(deck))
        {
            decks.Add(deck);
        }
    }

    public void RemoveDeck(Deck deck)
    {
        // Removing from both lists avoids checking the side; a deck in neither list is ignored.
        RunnerDecks.Remove(deck);
        CorpDecks.Remove(deck);
    }

    public void RefreshSupportedDecks()
    {
        foreach (var deck in RunnerDecks.Concat(CorpDecks))
        {
            deck.IsSupported = IsDeckSupported(deck);
        }
    }

    public bool IsDeckSupported(Deck deck)
    {
        // A deck counts as supported only if the database supports its identity's ID and the ID of
        // every copy of every other card.
        return deck.Identity != null && mCardDatabase.IsIdSupported(deck.Identity.ID) &&
               deck.NonIdCards.All(c => mCardDatabase.IsIdSupported(c.ID));
    }

    public Deck GetDeckOrNullByName(string name)
    {
        // Names compare with ==, so matching is exact and case-sensitive, and a null name matches
        // decks whose Name is null.
        return RunnerDecks.Concat(CorpDecks).FirstOrDefault(d => d.Name == name);
    }
}
