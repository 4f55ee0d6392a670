using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Ai
{
    /// <summary>
    /// Hint data carrying a ranked list of actions. Each action is resolved against the given game
    /// state, paired with its model and with a priority label.
    /// </summary>
    public class AvailableActionsRankedActionsHintData : AvailableActionsHintData, IRankedActionsHintData
    {
        // The CardInstances in AvailableAction aren't canonicalized as a reference by HintGeneration code, so are frequently a different object than a reference that we
        // would have, so we need to use the models to explicitly look up the corresponding actions in the engine in the new game state for the engine.
        public List<(AvailableActionModel, AvailableAction)> RankedActionTuples { get; }
        /// <summary>
        /// Builds a new list on every read. Index i matches RankedActionTuples[i], and editing the
        /// returned list leaves the tuples unchanged.
        /// </summary>
        public List<AvailableAction> RankedActions => RankedActionTuples.Select(pair => pair.Item2).ToList();
        public List<AvailableActionModel> RankedActionModels => RankedActionTuples.Select(pair => pair.Item1).ToList();
        /// <summary>
        /// Kept in the order of rankedLabelledActions. It lines up by index with RankedActionTuples
        /// only while the lookup returns one tuple per model, in order.
        /// </summary>
        public List<ActionPriorityLabel> PriorityLabels { get; }

        public AvailableActionsRankedActionsHintData(CGameState gameState, List<AvailableActionModel> relevantActionModels, List<(AvailableActionModel, ActionPriorityLabel)> rankedLabelledActions) :
            base(gameState, relevantActionModels)
        {
            // Only the models are passed on. Each action is looked up again in gameState, so the
            // pair holds the engine's own AvailableAction for this state.
            RankedActionTuples = CardStrategyHints.GenerateAvailableActionTuplesForState(gameState, rankedLabelledActions.Select(rla => rla.Item1).ToList());
            PriorityLabels = rankedLabelledActions.Select(rla => rla.Item2).ToList();
        }
    }

    /// <summary>
    /// Ties the available-action hint to one card instance.
    /// </summary>
    public class CardSpecificAvailableActionsHintData : AvailableActionsHintData, ICardSpecificHintData
    {
        public CardInstance ThisCard { get; }

        public CardSpecificAvailableActionsHintData(CGameState gameState, List<AvailableActionModel> relevantActions, CardInstance cardInstance) :
            base(gameState, relevantActions)
        {
            ThisCard = cardInstance;
        }
    }

    public class CardSpecificAvailableActionsServerHintData : CardSpecificAvailableActionsHintData, IServerHintData
    {
        public Server Server { get; }

        public CardSpecificAvailableActionsServerHintData(CGameState gameState, List<AvailableActionModel> relevantActions, CardInstance cardInstance, Server server) : base(gameState, relevantActions, cardInstance)
        {
            Server = server;
        }
    }

    public class AvailableActionsActionHintData : AvailableActionsHintData, IAvailableActionHintData
    {
        // The CardInstances in AvailableAction aren't canonicalized as a reference by HintGeneration code, so are frequently a different object than a reference that we
        // would have, so we need to use the models to explicitly look up the corresponding actions in the engine in the new game state for the engine.
        public (AvailableActionModel, AvailableAction) AvailableActionTuple { get; }
        /// <summary>
        /// Read-through to the looked-up engine action, not to anything held by the model.
        /// </summary>
        public AvailableAction AvailableAction => AvailableActionTuple.Item2;

        public AvailableActionsActionHintData(CGameState gameState, List<AvailableActionModel> relevantActions, AvailableActionModel availableActionModel) : base(gameState, relevantActions)
        {
            // Resolved once, at construction, against the state given here.
            AvailableActionTuple = CardStrategyHints.GenerateAvailableActionTupleForState(gameState, availableActionModel);
        }
    }
}
