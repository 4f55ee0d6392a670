/*
 * Builds an in-memory card catalogue from a JSON card list plus the cards returned by DevCards and
 * SpoilerCards, all before the constructor returns. Each card is turned into a CardInfo, and its
 * title is matched against reflected types to find a rules class. Cards with a rules class count
 * as supported. Title, ID and supported-set indexes are filled in one final pass. The getters then
 * read those indexes, and none of them rebuild anything.
 */
using Netrunner.Cards;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using QuickJSON;
using UnityEngine;

public class CardDatabase {
    private JSONValue m_cardsJSON;

    /// <summary>
    /// Keyed by normalized title; when several cards share a title, the last one loaded wins.
    /// </summary>
    private Dictionary<string, CardInfo> mCardsByTitle = new Dictionary<string, CardInfo>();
    private Dictionary<int, CardInfo> mCardsById = new Dictionary<int, CardInfo>();
    /// <summary>
    /// Holds each distinct title once, in the order it was first seen.
    /// </summary>
    private List<string> mCardTitles = new List<string>();
    private List<CardInfo> mCardInfoList = new List<CardInfo>();
    private List<CardInfo> mSupportedCards = new List<CardInfo>();
    private List<string> mSupportedCardTitles = new List<string>();
    private HashSet<int> mSupportedCardIds = new HashSet<int>();
    private Dictionary<string, Subtype> mSubtypeStringMap = new Dictionary<string, Subtype>();

    public CardDatabase(string text) {
        // Identity is left out on purpose, so identity cards must keep whatever Side they were
        // built with.
        var cardTypeToSide = new Dictionary<CardType, PlayerSide> {
            {CardType.Operation, PlayerSide.Corporation},
            {CardType.Agenda, PlayerSide.Corporation},
            {CardType.ICE, PlayerSide.Corporation},
            {CardType.Upgrade, PlayerSide.Corporation},
            {CardType.Asset, PlayerSide.Corporation},
            {CardType.Hardware, PlayerSide.Runner},
            {CardType.Resource, PlayerSide.Runner},
            {CardType.Program, PlayerSide.Runner},
            {CardType.Event, PlayerSide.Runner},
        };

        // Maps the upper-cased enum name to its value, so keyword text can be matched without
        // regard to case.
        foreach (Subtype subtype in Enum.GetValues(typeof(Subtype))) {
            string subtypeString = subtype.ToString().ToUpperInvariant();
            mSubtypeStringMap[subtypeString] = subtype;
        }

        var sw = new Stopwatch();
        sw.Start();
        m_cardsJSON = JSONParser.ParseJSON(JSONParser.TokenizeJSON(text));
        sw.Stop();
        Utilities.Log($"Parsed card JSON in {sw.ElapsedMilliseconds}");

        sw.Restart();

        // Takes every type whose full name starts with "Netrunner.Cards"; the map below is
        // case-insensitive, and a later type with the same simple name replaces an earlier one.
        var rulesTypes = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.FullName.StartsWith("Netrunner.Cards"))
            .ToArray();
        var rulesTypesNameMap = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        foreach (var t in rulesTypes) {
            rulesTypesNameMap[t.Name] = t;
        }

        for (var i = 0; i < m_cardsJSON.Count; i++) {
            JSONValue cardJSON = m_cardsJSON[i];
            var cardInfo = new CardInfo();
            // Any other side code leaves Side at its default value.
            switch (cardJSON["side_code"].String) {
                case "runner":
                    cardInfo.Side = PlayerSide.Runner;
                    break;
                case "corp":
                    cardInfo.Side = PlayerSide.Corporation;
                    break;
            }
            var titleFromJson = cardJSON["title"].String;
            cardInfo.Title = CardTitleUtils.ReplaceNonstandardPunctuation(titleFromJson);
            var generatedStrippedTitle = CardTitleUtils.GetStrippedTitle(titleFromJson);
            _ = cardJSON["stripped_title"].String;
            cardInfo.StrippedTitle = generatedStrippedTitle;
            // Text gets markup cleanup, while RulesText below keeps the raw JSON text.
            cardInfo.Text = PostProcessText(cardJSON.TryGetStringProperty("text", ""));
            // Case-insensitive parse; an unknown type code throws and aborts loading.
            cardInfo.Type = (CardType) Enum.Parse(typeof(CardType), cardJSON["type_code"].String, true);
            cardInfo.IdString = cardJSON["code"].String;
            // A null cost means an X cost: Cost becomes 0 and HasXCost true.
            var nullableInt = cardJSON.TryGetNullableIntProperty("cost");
            cardInfo.Cost = nullableInt ?? 0;
            cardInfo.HasXCost = nullableInt == null;
            cardInfo.AdvancementCost = cardJSON.TryGetIntProperty("advancement_cost");
            cardInfo.AgendaPoints = cardJSON.TryGetIntProperty("agenda_points");
            cardInfo.TrashCost = cardJSON.TryGetNullableIntProperty("trash_cost", 0);
            cardInfo.MemoryCost = cardJSON.TryGetIntProperty("memory_cost");
            cardInfo.Strength = cardJSON.TryGetIntProperty("strength");
            cardInfo.SubTypeStrings = ParseSubTypes(cardJSON.TryGetStringProperty("keywords", ""));
            foreach (var subTypeString in cardInfo.SubTypeStrings) {
                // Keywords are normalized the same way as rules class names, then upper-cased;
                // unmatched ones stay in SubTypeStrings but are not added to SubTypes.
                var rulesName = CardTitleUtils.GetRulesClassNameFromTitle(subTypeString).ToUpperInvariant();
                if (mSubtypeStringMap.TryGetValue(rulesName, out var subtype)) {
                    cardInfo.SubTypes.Add(subtype);
                }
            }
            cardInfo.BaseLink = cardJSON.TryGetIntProperty("base_link");
            cardInfo.InfluenceCost = cardJSON.TryGetIntProperty("faction_cost");
            // Hyphens and the word "consortium" are removed before a case-insensitive parse, so
            // "a-b" is parsed as "ab".
            cardInfo.Faction = (Faction) Enum.Parse(typeof(Faction), cardJSON["faction_code"].String
                .Replace("-", "")
                .Replace("consortium", ""), true);
            cardInfo.MinimumDeckSize = cardJSON.TryGetIntProperty("minimum_deck_size");
            cardInfo.InfluenceLimit = cardJSON.TryGetIntProperty("influence_limit");
            cardInfo.IsUnique = cardJSON["uniqueness"]?.Bool ?? false;
            cardInfo.RulesText = cardJSON.TryGetStringProperty("text", "");
            cardInfo.Set = cardJSON["pack_code"].String;
            // The card code must be numeric; otherwise int.Parse throws.
            cardInfo.ID = int.Parse(cardInfo.IdString);
            cardInfo.LimitPerDeck = cardJSON.TryGetIntProperty("quantity");

            mCardInfoList.Add(cardInfo);
        }

        sw.Stop();
        Utilities.Log($"Processed card JSON in {sw.ElapsedMilliseconds}");

        sw.Restart();
        var devCards = DevCards.GetCards();
        for (var i = 0; i < devCards.Count; i++) {
            var cardInfo = devCards[i];
            // Dev cards are numbered in list order from 420001, so the third one gets 420003;
            // spoiler cards below start at 770001.
            cardInfo.ID = 420001 + i;
            cardInfo.IdString = cardInfo.ID.ToString();
            mCardInfoList.Add(cardInfo);

            // Skipping identities avoids a KeyNotFoundException, because cardTypeToSide has no
            // Identity entry.
            if (cardInfo.Type != CardType.Identity) {
                cardInfo.Side = cardTypeToSide[cardInfo.Type];
            }
        }

        var spoilerCards = SpoilerCards.GetCards();
        for (var i = 0; i < spoilerCards.Count; i++) {
            var cardInfo = spoilerCards[i];
            cardInfo.ID = 770001 + i;
            cardInfo.IdString = cardInfo.ID.ToString();
            mCardInfoList.Add(cardInfo);

            if (cardInfo.Type != CardType.Identity) {
                cardInfo.Side = cardTypeToSide[cardInfo.Type];
            }
        }

        // Runs over JSON, dev and spoiler cards together, so an extra card whose title matches a
        // JSON card replaces it in the title lookup.
        foreach (var cardInfo in mCardInfoList) {
            var rulesClass = CardTitleUtils.GetRulesClassNameFromTitle(cardInfo.Title);
            // A type name cannot start with a digit, so a digit-leading name such as "9Lives" is
            // looked up as "_9Lives".
            if (rulesClass.Length > 0 && rulesClass[0] >= '0' && rulesClass[0] <= '9') {
                rulesClass = '_' + rulesClass;
            }
            Type cardType = null;
            rulesTypesNameMap.TryGetValue(rulesClass, out cardType);
            // Fallback order: the reflected name map, then the namespace-qualified name, then the
            // bare name, then a type nested inside DevCards.
            if (cardType == null) {
                cardType = Type.GetType("Netrunner.Cards." + rulesClass) ?? Type.GetType(rulesClass);
            }
            if (cardType == null) {
                cardType = Type.GetType("DevCards+" + rulesClass);
            }
            if (cardType != null) {
                cardInfo.RulesClass = cardType;
                // Only these two rules classes mark a card as dual-faced.
                cardInfo.IsDualFaced = cardType == typeof(Netrunner.Cards.Markone.HoshikoShiroUntoldProtagonist) ||
                                       cardType == typeof(Netrunner.Cards.Elevation.DewiSubrotoputriPedagogicalDhalang);
            }
            var isSupported = cardInfo.RulesClass != null;
            // Only the first card with a given title adds it to the title lists, and that card
            // decides whether the title is listed as supported.
            if (!mCardsByTitle.ContainsKey(cardInfo.Title)) {
                mCardsByTitle.Add(cardInfo.Title, cardInfo);
                mCardTitles.Add(cardInfo.Title);
                if (isSupported) {
                    mSupportedCardTitles.Add(cardInfo.Title);
                }
            }
            mCardsByTitle[cardInfo.Title] = cardInfo;
            mCardsById[cardInfo.ID] = cardInfo;
            if (isSupported) {
                mSupportedCardIds.Add(cardInfo.ID);
            }
        }

        // Resolves each supported title through the title map, which gives the last card loaded
        // under that title.
        mSupportedCards = mSupportedCardTitles.Select(GetCardInfoFromName).ToList();

        sw.Stop();
        Utilities.Log($"Loaded card rules in {sw.ElapsedMilliseconds}");

        // Every dev card must have a matching rules class, checked only after all lookups are
        // done.
        foreach (var card in devCards) {
            Asserts.True(card.RulesClass != null, card.Title + " is missing rules");
        }
    }

    private List<string> ParseSubTypes(string text) {
        // A null or empty keyword string gives an empty list.
        if (text == null || text == "") {
            return new List<string>();
        }
        // Splits only on the exact " - " separator, so "Code Gate - Deflector" gives ["Code Gate",
        // "Deflector"]; only the string's outer ends are trimmed.
        return new List<string>(text.Trim().Split(new[] {" - "}, StringSplitOptions.None));
    }

    private string PostProcessText(string rawText) {
        // Strips bold and superscript tags and turns bracketed click and credit symbols into their
        // brace tokens.
        return rawText.Replace("<strong>", "")
            .Replace("</strong>", "")
            .Replace("<sup>", "")
            .Replace("</sup>", "")
            .Replace("[Click]", "{click}")
            .Replace("[Credits]", "{credit}")
            .Replace("gains:", "gains");
    }

    /// <summary>
    /// Returns null instead of throwing when the title is unknown.
    /// </summary>
    public CardInfo GetCardInfoFromName(string name) {
        if (mCardsByTitle.TryGetValue(name, out var cardInfo)) {
            return cardInfo;
        }
        return null;
    }

    public CardInfo GetCardInfoFromId(int id) {
        if (mCardsById.TryGetValue(id, out var cardInfo)) {
            return cardInfo;
        }
        return null;
    }

    public List<string> GetAllCardTitles() {
        // Returns the internal list itself, not a copy.
        return mCardTitles;
    }

    public List<CardInfo> GetAllCards() {
        return mCardInfoList;
    }

    public List<CardInfo> GetAllIdentityCards() {
        // Builds a new filtered list on every call.
        return mCardInfoList.Where(x => x.Type == CardType.Identity).ToList();
    }

    public IReadOnlyList<CardInfo> GetSupportedCards() {
        return mSupportedCards;
    }

    public IReadOnlyList<string> GetSupportedCardTitles() {
        return mSupportedCardTitles;
    }

    /// <summary>
    /// Looks up the ID in the set of cards that have a rules class.
    /// </summary>
    public bool IsIdSupported(int id) {
        return mSupportedCardIds.Contains(id);
    }
}
