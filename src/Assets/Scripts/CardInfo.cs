/*
 * Holds one card's data as public serializable fields, shown by title in the debugger, with a
 * clone helper that gives the copy its own subtype list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

[Serializable]
[DebuggerDisplay("{Title}")]
public class CardInfo {
    public int ID;
    public int Cost;
    public bool HasXCost;
    public int AdvancementCost;
    public int? TrashCost;
    public int MemoryCost;
    public int Strength;
    public string Title;
    public string StrippedTitle;
    public CardType Type;
    public Faction Faction;
    public int InfluenceCost;
    public int AgendaPoints;
    public string Text;
    public string RulesText;
    public string Flavor;
    public PlayerSide Side;
    public List<Subtype> SubTypes = new List<Subtype>();
    public List<string> SubTypeStrings = new List<string>();
    public int BaseLink;
    public int InfluenceLimit;
    public int MinimumDeckSize;
    public bool IsUnique;
    public string Set;
    public string IdString;
    public int LimitPerDeck;
    public Type RulesClass;
    public bool IsDualFaced;

    /// <summary>
    /// HasCost is false only for agendas and identities.
    /// </summary>
    public bool HasCost => Type != CardType.Agenda && Type != CardType.Identity;

    public CardInfo CloneWithOwnSubTypes() {
        // MemberwiseClone is shallow, so SubTypes is replaced to let the clone change its subtypes
        // without touching the original, while SubTypeStrings stays shared.
        var clone = (CardInfo) MemberwiseClone();
        clone.SubTypes = new List<Subtype>(SubTypes);
        return clone;
    }
}
