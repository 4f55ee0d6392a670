/*
 * Hint data for choices a player makes while an ability resolves: a set of cards, a number, a
 * labelled option or a server. Each class passes the game state and the ability invocation to the
 * AbilityHintData base. It keeps its own choice parameters as getter-only properties, set once in
 * the constructor, so a hint sees both which ability asked and what could be picked.
 */
using Netrunner.Engine;
using System.Collections.Generic;

namespace Netrunner.Ai
{
    public class CardChoiceForAbilityHintData : AbilityHintData, ICardChoiceHintData
    {
        public List<CardInstance> CardInstances { get; }
        /// <summary>
        /// The bounds are stored as given: the constructor does not check that the minimum is no
        /// larger than the maximum or that either fits the size of CardInstances.
        /// </summary>
        public int MinToChoose { get; }
        public int MaxToChoose { get; }
        public PlayerSide ChoosingPlayer { get; }

        public CardChoiceForAbilityHintData(CGameState gameState, List<CardInstance> cardInstances, AbilityInvocationData abilityInvocationData, int minToChoose, int maxToChoose, PlayerSide choosingPlayer) : base(gameState, abilityInvocationData)
        {
            CardInstances = cardInstances;
            MinToChoose = minToChoose;
            MaxToChoose = maxToChoose;
            ChoosingPlayer = choosingPlayer;
        }
    }

    public class NumericChoiceForAbilityHintData : AbilityHintData, INumericChoiceHintData
    {
        public int Minimum { get; }
        public int Maximum { get; }
        public int MaxRunnerLinkIfTracing { get; }
        public NumericChoiceForAbilityHintData(CGameState gameState, int minimum, int maximum, int maxRunnerLinkIfTracing, AbilityInvocationData abilityInvocationData) : base(gameState, abilityInvocationData)
        {
            Minimum = minimum;
            Maximum = maximum;
            MaxRunnerLinkIfTracing = maxRunnerLinkIfTracing;
        }
    }

    public class SimpleChoiceForAbilityHintData : AbilityHintData, ISimpleChoiceHintData
    {
        /// <summary>
        /// Each option pairs an int with a string, and the list reference is stored as passed
        /// rather than copied.
        /// </summary>
        public List<(int, string)> SimpleOptions { get; }

        public SimpleChoiceForAbilityHintData(CGameState gameState, List<(int, string)> simpleOptions, AbilityInvocationData abilityInvocationData) : base(gameState, abilityInvocationData)
        {
            SimpleOptions = simpleOptions;
        }
    }

    public class ServerChoiceForAbilityHintData : AbilityHintData, IServerChoiceHintData
    {
        public List<Server> Servers { get; }

        public ServerChoiceForAbilityHintData(CGameState gameState, List<Server> servers, AbilityInvocationData abilityInvocationData) : base(gameState, abilityInvocationData)
        {
            Servers = servers;
        }
    }
}
