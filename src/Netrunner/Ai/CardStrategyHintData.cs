/*
 * Payload objects passed to strategy hints, each holding the game state plus the context a hint
 * needs: a card, server, ability invocation, subroutine list or set of candidate actions. Every
 * class derives from CardStrategyHintData, which also holds a ForPurposes set that starts empty.
 * Variants that carry actions keep a list of (model, action) pairs. CardStrategyHints builds these
 * pairs when only models are given, and each half is exposed as a list rebuilt on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai {
	/// <summary>
	/// Base of every hint data class here; GameState is fixed at construction, while ForPurposes
	/// has a public setter and can be replaced later.
	/// </summary>
	public class CardStrategyHintData : ICardStrategyHintData {
		public CGameState GameState { get; }
		public HashSet<For> ForPurposes { get; set; }

		public CardStrategyHintData(CGameState gameState)
		{
			GameState = gameState;
			// Starts as an empty set, so readers can test membership without a null check; two
			// subclasses below swap in the caller's set, stored by reference rather than copied.
			ForPurposes = new HashSet<For>();
		}
	}

	public class CardSpecificHintData : CardStrategyHintData, ICardSpecificHintData {
		public CardInstance ThisCard { get; }

		public CardSpecificHintData(CGameState gameState, CardInstance thisCard) : base(gameState)
		{
			ThisCard = thisCard;
		}
	}

	public class CardSpecificDoubleHintData : CardSpecificHintData {
		public double Value { get; }

		public CardSpecificDoubleHintData(CGameState gameState, CardInstance thisCard, double value) : base(gameState, thisCard)
		{
			Value = value;
		}
	}

	/** Include a player type for those types of hints (end turn = runner) */
	public class CardSpecificPlayerHintData : CardSpecificHintData {
		public PlayerSide PlayerSide { get; }

		public CardSpecificPlayerHintData(CGameState gameState, CardInstance thisCard, PlayerSide playerSide) : base(gameState, thisCard)
		{
			PlayerSide = playerSide;
		}
	}

	public class BreakSubroutinesHintData : CardSpecificHintData {
		/// <summary>
		/// The caller's list is stored, not copied, so later changes to it show through the hint.
		/// </summary>
		public List<int> SubroutineIndices;

		public BreakSubroutinesHintData(CGameState gameState, CardInstance thisCard, List<int> subroutineIndices) : base(gameState, thisCard)
		{
			SubroutineIndices = subroutineIndices;
		}
	}

	/// <summary>
	/// Derives from AbilityHintData, so it carries the invocation data as well as the subroutines;
	/// each pair names an ice card and a subroutine index on it.
	/// </summary>
	public class ResolveSubroutinesHintData : AbilityHintData {
		public List<(CardInstance ice, int index)> Subroutines;

		public ResolveSubroutinesHintData(CGameState gameState, AbilityInvocationData abilityInvocationData, List<(CardInstance ice, int index)> subroutines)
			: base(gameState, abilityInvocationData)
		{
			Subroutines = subroutines;
		}
	}

	public class RankedActionsHintData : CardStrategyHintData, IRankedActionsHintData {
		/// <summary>
		/// Both projections run Select and ToList on every access, returning a fresh list in the
		/// order of RankedActionTuples, so read them once when looping.
		/// </summary>
		public List<AvailableAction> RankedActions => RankedActionTuples.Select(pair => pair.Item2).ToList();
		public List<AvailableActionModel> RankedActionModels => RankedActionTuples.Select(pair => pair.Item1).ToList();
		public List<(AvailableActionModel, AvailableAction)> RankedActionTuples { get; }
		/// <summary>
		/// Set to None by both constructors; callers may assign it afterwards.
		/// </summary>
		public PlayerActionType OriginalActionType { get; set; }

		public RankedActionsHintData(CGameState gameState, List<AvailableActionModel> rankedAvailableActionModels) : base(gameState)
		{
			// Models are turned into (model, action) pairs against this game state by
			// CardStrategyHints.
			RankedActionTuples = CardStrategyHints.GenerateAvailableActionTuplesForState(gameState, rankedAvailableActionModels);
			OriginalActionType = PlayerActionType.None;
		}

		/// <summary>
		/// Takes pairs as already built, for callers that hold the AvailableAction objects.
		/// </summary>
		public RankedActionsHintData(CGameState gameState, List<(AvailableActionModel, AvailableAction)> rankedAvailableActionTuples) : base(gameState)
		{
			RankedActionTuples = rankedAvailableActionTuples;
			OriginalActionType = PlayerActionType.None;
		}
	}

	public class SessionResponseHintData : CardStrategyHintData {
		public GameSession Session { get; }
		public DecisionResponse Response { get; }

		/// <summary>
		/// session.GameState is read in the base call, so a null session throws before Session is
		/// stored.
		/// </summary>
		public SessionResponseHintData(GameSession session, DecisionResponse response) : base(session.GameState)
		{
			Session = session;
			Response = response;
		}
	}

	public class ServerHintData : CardStrategyHintData {
		public Server Server { get; }

		public ServerHintData(CGameState gameState, Server server) : base(gameState)
		{
			Server = server;
		}
	}

	public class AbilityHintData : CardStrategyHintData {
		public AbilityInvocationData AbilityInvocationData { get; }

		public AbilityHintData(CGameState gameState, AbilityInvocationData abilityInvocationData) : base(gameState)
		{
			AbilityInvocationData = abilityInvocationData;
		}
	}

	public class TrashRecordHintData : CardStrategyHintData {
		public TrashRecord TrashRecord { get; }

		public TrashRecordHintData(CGameState gameState, TrashRecord trashRecord) : base(gameState)
		{
			TrashRecord = trashRecord;
		}
	}

	/** A hint specifically for moments that we know the agent will need to make a selection from a set of available actions */
	public class AvailableActionsHintData : CardStrategyHintData, IAvailableActionsHintData {
		/// <summary>
		/// Same fresh-list projections as in RankedActionsHintData, here over unranked candidates.
		/// </summary>
		public List<AvailableAction> AvailableActions => AvailableActionTuples.Select(pair => pair.Item2).ToList();
		public List<AvailableActionModel> AvailableActionModels => AvailableActionTuples.Select(pair => pair.Item1).ToList();
		public List<(AvailableActionModel, AvailableAction)> AvailableActionTuples { get; }

		public AvailableActionsHintData(CGameState gameState, List<AvailableActionModel> relevantActions) : base(gameState)
		{
			AvailableActionTuples = CardStrategyHints.GenerateAvailableActionTuplesForState(gameState, relevantActions);
		}

		public AvailableActionsHintData(CGameState gameState, List<(AvailableActionModel, AvailableAction)> availableActionTuples) : base(gameState)
		{
			AvailableActionTuples = availableActionTuples;
		}
	}

	/// <summary>
	/// Derives from ServerHintData and so declares ThisCard itself, which meets both the
	/// card-specific and server interfaces.
	/// </summary>
	public class CardSpecificServerHintData : ServerHintData, ICardSpecificHintData, IServerHintData {
		public CardInstance ThisCard { get; }

		public CardSpecificServerHintData(CGameState gameState, CardInstance thisCard, Server server) : base(gameState, server)
		{
			ThisCard = thisCard;
		}
	}

	/** Convenience class to extend available actions hint data into predicting actions */
	public class PredictedActionsHintData : AvailableActionsHintData {
		/// <summary>
		/// The base constructor builds pairs from the predicted models, then the empty ForPurposes
		/// set from CardStrategyHintData is replaced by the given one.
		/// </summary>
		public PredictedActionsHintData(CGameState gameState, List<AvailableActionModel> predictedActions, HashSet<For> forPurposes) : base(gameState, predictedActions)
		{
			ForPurposes = forPurposes;
		}
	}

	/// <summary>
	/// Candidate pairs plus the ability invocation they relate to.
	/// </summary>
	public class AvailableActionsForAbilityHintData : AvailableActionsHintData, IAbilityHintData {
		public AbilityInvocationData AbilityInvocationData { get; }

		public AvailableActionsForAbilityHintData(CGameState gameState, List<(AvailableActionModel, AvailableAction)> availableActionTuples, AbilityInvocationData abilityInvocationData) : base(gameState, availableActionTuples)
		{
			AbilityInvocationData = abilityInvocationData;
		}
	}

	public class ActionReplacementHintData : RankedActionsHintData {
		/// <summary>
		/// The Old members read element 0 of the ranked pairs, the current top entry, which the
		/// constructor check guarantees exists; the New members come from NewActionTuple.
		/// </summary>
		public AvailableActionModel NewActionModel => NewActionTuple.Item1;
		public AvailableActionModel OldActionModel => RankedActionTuples[0].Item1;
		public AvailableAction NewAction => NewActionTuple.Item2;
		public AvailableAction OldAction => RankedActionTuples[0].Item2;

		public ActionPriorityLabel OldBestPriority { get; }
		public (AvailableActionModel, AvailableAction) NewActionTuple { get; }

		public ActionReplacementHintData(CGameState gameState, AvailableActionModel newAvailableActionModel, List<(AvailableActionModel, AvailableAction)> rankedAvailableActionTuples, ActionPriorityLabel oldBestPriority) : base(gameState, rankedAvailableActionTuples)
		{
			// Runs after the base constructor has stored the list; an empty list throws here, and
			// a null one fails on Count.
			if (rankedAvailableActionTuples.Count < 1) {
				throw new Exception("Ranked tuples is not allowed to be empty");
			}
			// The replacement model is paired with its AvailableAction on its own, apart from the
			// ranked list.
			NewActionTuple = CardStrategyHints.GenerateAvailableActionTupleForState(gameState, newAvailableActionModel);
			OldBestPriority = oldBestPriority;
		}
	}

	/** A hint specifically for moments that we know the agent will need to make a selection from a set of available actions */
	public class AvailableActionsActionSpecificForPurposesHintData : AvailableActionsHintData, IAvailableActionHintData, ICardSpecificHintData {
		public AvailableActionModel AvailableActionModel => AvailableActionTuple.Item1;
		public AvailableAction AvailableAction => AvailableActionTuple.Item2;
		public (AvailableActionModel, AvailableAction) AvailableActionTuple { get; }

		/// <summary>
		/// Pairs for the whole relevant list are built inside the base call, then the single chosen
		/// model is paired separately; nothing checks that it appears in the list.
		/// </summary>
		public AvailableActionsActionSpecificForPurposesHintData(
			CGameState gameState,
			List<AvailableActionModel> relevantActions,
			AvailableActionModel availableActionModel,
			HashSet<For> forPurposes) : base(gameState, CardStrategyHints.GenerateAvailableActionTuplesForState(gameState, relevantActions))
		{
			ForPurposes = forPurposes;
			AvailableActionTuple = CardStrategyHints.GenerateAvailableActionTupleForState(gameState, availableActionModel);
		}

		/// <summary>
		/// Same as above, but the list arrives as prebuilt pairs; the chosen model is still
		/// converted here.
		/// </summary>
		public AvailableActionsActionSpecificForPurposesHintData(CGameState gameState, List<(AvailableActionModel, AvailableAction)> availableActionTuples, AvailableActionModel availableActionModel, HashSet<For> forPurposes) : base(gameState, availableActionTuples)
		{
			ForPurposes = forPurposes;
			AvailableActionTuple = CardStrategyHints.GenerateAvailableActionTupleForState(gameState, availableActionModel);
		}

		// Added so we can locate the card instance that might be associated (for triggering bioroids to break, manual draws, etc)
		public CardInstance ThisCard
		{
			// The card comes from the specific action's Card1; read it only for actions that
			// reference a card, since a missing action or card throws.
			get {
				if (AvailableAction?.Card1 != null) {
					return AvailableAction.Card1;
				}
				throw new Exception("Specific card instance was expected but not passed to strategy hint data");
			}
		}
	}

	/** A hint specifically for moments that we know the agent will need to make a selection from a set of available actions */
	public class AvailableActionsServerHintData : AvailableActionsHintData, IServerHintData {
		public Server Server { get; }

		public AvailableActionsServerHintData(CGameState gameState, List<AvailableActionModel> relevantActions, Server server) : base(gameState, relevantActions)
		{
			Server = server;
		}
	}
}
