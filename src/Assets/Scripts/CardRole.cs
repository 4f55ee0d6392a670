/*
 * Describes a deck-building role as three functions over CardRoleData, which is the deck being
 * built plus an influence multiplier and an agenda distribution. The functions give which card IDs
 * to pick, how many cards to use and how much influence may be spent.
 */
using System;
using System.Collections.Generic;
using Netrunner.Cards;

public class CardRoleData {
    public readonly Deck Deck;
    public readonly double InfluenceMultiplier;
    public readonly List<int> AgendaDistribution = new List<int>();

    public CardRoleData(Deck deck, double influenceMultiplier, List<int> agendaDistribution) {
        Deck = deck;
        InfluenceMultiplier = influenceMultiplier;
        // This replaces the empty list from the field initializer with the caller's list.
        AgendaDistribution = agendaDistribution;
    }
}

public class CardRole {
    public readonly Func<CardRoleData, Dictionary<int, int>> CardIdsFunc;
    public readonly Func<CardRoleData, int> NumCardsFunc;
    public readonly Func<CardRoleData, int> MaxInfluenceFunc;

    public CardRole(Func<CardRoleData, Dictionary<int, int>> cardIdsFunc) {
        CardIdsFunc = cardIdsFunc;
        NumCardsFunc = (data) => {
            return data.Deck.Identity.MinimumDeckSize;
        };
        MaxInfluenceFunc = (data) => {
            // This is the influence still free: with a limit of 15 and a DeckGenerator total of 6
            // for the deck, the role gets 9.
            return data.Deck.Identity.InfluenceLimit - DeckGenerator.GetTotalInfluenceForDeck(data.Deck);
        };
    }

    public CardRole(
        Func<CardRoleData, Dictionary<int, int>> cardIdsFunc, Func<CardRoleData, int> numCardsFunc, Func<CardRoleData, int> maxInfluenceFunc) {
        CardIdsFunc = cardIdsFunc;
        NumCardsFunc = numCardsFunc;
        MaxInfluenceFunc = maxInfluenceFunc;
    }
}
