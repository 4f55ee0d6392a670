/*
 * Describes a deck archetype: a name, the identity IDs it fits, the card roles that fill it and AI
 * strategy parameters, with Corp and Runner subclasses that take side-specific parameter types.
 * The base constructor rejects identity lists whose cards are on more than one side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Ai;

public class Archetype {
    public readonly string Name;
    public readonly List<int> Identities;
    public readonly List<CardRole> Roles;
    public readonly AiStrategyParameters StrategyParameters;

    public Archetype(
        CardDatabase cardDatabase, string name, List<int> compatibleIdentities, List<CardRole> cardRoles,
        AiStrategyParameters strategyParameters) {
        Name = name;
        Identities = compatibleIdentities;
        Roles = cardRoles;
        // The distinct sides must number exactly one: corp and runner identities together give two
        // and throw, and an empty list gives zero and also throws.
        if (
            compatibleIdentities.Select(
                id => cardDatabase.GetCardInfoFromId(id).Side).Distinct().Count() != 1) {
            throw new Exception("Mixed sides not permitted in an archetype");
        }
        StrategyParameters = strategyParameters;
    }
}

public class CorpArchetype : Archetype {
    public readonly List<int> Agendas;

    public CorpArchetype(
        CardDatabase cardDatabase, string name, List<int> compatibleIdentities, List<int> agendas,
        List<CardRole> cardRoles, CorpStrategyParameters corpStrategyParameters)
        : base(
            cardDatabase, name,
            compatibleIdentities, cardRoles, corpStrategyParameters) {
        Agendas = agendas;
    }
}

public class RunnerArchetype : Archetype {
    public RunnerArchetype(
        CardDatabase cardDatabase, string name, List<int> compatibleIdentities, List<CardRole> cardRoles,
        RunnerStrategyParameters runnerStrategyParameters) : base(
        cardDatabase, name, compatibleIdentities, cardRoles, runnerStrategyParameters) {
    }
}
