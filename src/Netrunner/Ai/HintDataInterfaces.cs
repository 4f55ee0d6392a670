/*
 * Read-only contracts for the context handed to card strategy hints. Every interface extends
 * ICardStrategyHintData, so any hint can reach the game state and the set of purposes it is being
 * asked about. Each derived interface adds one kind of context: an ability invocation, one or more
 * available or ranked actions, card, server or simple choices, a numeric range, or the card
 * itself.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public interface ICardStrategyHintData
    {
        CGameState GameState { get; }
        /// <summary>
        /// Because this is a HashSet, a purpose appears at most once and a membership check with
        /// Contains does not depend on how many purposes are present.
        /// </summary>
        HashSet<For> ForPurposes { get; }
    }

    public interface IAbilityHintData : ICardStrategyHintData
    {
        AbilityInvocationData AbilityInvocationData { get; }
    }

    public interface IAvailableActionHintData : ICardStrategyHintData
    {
        (AvailableActionModel, AvailableAction) AvailableActionTuple { get; }
        /// <summary>
        /// The pair is exposed as a tuple and its action part is also exposed on its own. The
        /// interface only requires getters and does not tie the two together.
        /// </summary>
        AvailableAction AvailableAction { get; }
    }

    public interface IAvailableActionsHintData : ICardStrategyHintData
    {
        List<(AvailableActionModel, AvailableAction)> AvailableActionTuples { get; }
        List<AvailableAction> AvailableActions { get; }
        List<AvailableActionModel> AvailableActionModels { get; }
    }

    public interface ICardChoiceHintData : ICardStrategyHintData
    {
        List<CardInstance> CardInstances { get; }
        /// <summary>
        /// A PlayerSide identifies the choosing player, since the card list alone does not carry
        /// that.
        /// </summary>
        PlayerSide ChoosingPlayer { get; }
    }

    public interface ICardSpecificHintData : ICardStrategyHintData
    {
        CardInstance ThisCard { get; }
    }

    public interface INumericChoiceHintData : ICardStrategyHintData
    {
        /// <summary>
        /// Minimum and Maximum only bound the choice; the interface does not say whether the bounds
        /// are inclusive.
        /// </summary>
        int Minimum { get; }
        int Maximum { get; }
        int MaxRunnerLinkIfTracing { get; }
    }

    public interface IRankedActionsHintData : ICardStrategyHintData
    {
        List<(AvailableActionModel, AvailableAction)> RankedActionTuples { get; }
        List<AvailableAction> RankedActions { get; }
        List<AvailableActionModel> RankedActionModels { get; }
    }

    public interface IServerChoiceHintData : ICardStrategyHintData
    {
        List<Server> Servers { get; }
    }

    public interface IServerHintData : ICardStrategyHintData
    {
        Server Server { get; }
    }

    public interface ISimpleChoiceHintData : ICardStrategyHintData
    {
        /// <summary>
        /// Each option pairs an int with a string.
        /// </summary>
        List<(int, string)> SimpleOptions { get; }
    }
}
