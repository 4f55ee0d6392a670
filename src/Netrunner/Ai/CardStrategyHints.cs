/*
 * Registry and query front end for card hints. The constructor records the side and the knowledge
 * streams, then fills per-purpose lists of callbacks. Every query goes through GetHintResults,
 * which runs all callbacks registered for a purpose under a per-thread depth cap. The query
 * methods then reduce the results: by descending primary, secondary and tertiary score, by
 * insisting on exactly one answer, or by returning a supplied fallback. The class also holds
 * mutable caches of run paths, server data and last ranked actions, read by the fallback getters,
 * plus the AreNewTreesAllowed flag that picks which depth counter applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai {
public partial class CardStrategyHints
{
	private readonly CardDatabase mCardDatabase;
	private readonly AiKnowledgeStream mCorpAiKnowledgeStream;
	private readonly AiKnowledgeStream mRunnerAiKnowledgeStream;
	private readonly StrategyStateCache mStrategyStateCache;
	private readonly Action<int, float> ProgressFunc;
	public RunPath? CorpPathCache = null;
	private readonly PlayerSide mPlayerSide;
	public CardDatabase GetCardDatabase() => mCardDatabase;

	/// <summary>
	/// Mixes the turn count into the board hash, so the same board on different turns yields
	/// different keys. The board hash is XORed with the turn plus a fixed constant plus shifted
	/// copies of itself.
	/// </summary>
	private ulong GetProtectionStateHash(CGameState gameState)
	{
		ulong boardHash = BreadthFirstSearch.GetBoardStateHash(gameState);
		ulong turnHash = (ulong)mStrategyStateCache.Turns;
		return boardHash ^ (turnHash + 0x9e3779b97f4a7c15ul + (boardHash << 6) + (boardHash >> 2));
	}

	public static HashSet<For> GetAllPurposes() => Enum.GetValues(typeof(For)).Cast<For>().ToHashSet();

	public CorpStrategyParameters CorpStrategyParameters = new CorpStrategyParameters();
	public RunnerStrategyParameters RunnerStrategyParameters = new RunnerStrategyParameters();
	/// <summary>
	/// Maps each purpose to its callbacks; they run in registration order.
	/// </summary>
	private readonly Dictionary<For, List<Func<CardStrategyHintData, List<HintResult>>>> mHintFunctionLists;
	/// <summary>
	/// Each thread gets its own set, so concurrent searches do not see each other's entries.
	/// </summary>
	private readonly ThreadLocal<HashSet<(ulong, string)>> mComputingProtectionScore = new ThreadLocal<HashSet<(ulong, string)>>(() => new HashSet<(ulong, string)>());
	public DecisionResponse? CorpLastResponse = null;
	public DecisionResponse? RunnerLastResponse = null;

	public List<CardInstance> RunnerCachedCardsInHandWorthKeeping = new List<CardInstance>();

	public Dictionary<int, RunPath> RunnerPathCache = new Dictionary<int, RunPath>();
	public List<int> ExpiredRunnerPathCaches = new List<int>();
	public Dictionary<int, StrategyServerCache> ServerList = new Dictionary<int, StrategyServerCache>();
	public RunPlanning RunPlanning = new RunPlanning();
	/// <summary>
	/// Keyed by AvailableActionModel, so lookups depend on that type's equality.
	/// </summary>
	public Dictionary<AvailableActionModel, DecisionResponse> CorpCachedScoreTrashKillResponses = new Dictionary<AvailableActionModel, DecisionResponse>();
	/// <summary>
	/// Read by the Prisec hint to find the last top-ranked non-operation action.
	/// </summary>
	public List<(AvailableActionModel, ActionPriorityLabel)> CorpLastRankedActionModels = new List<(AvailableActionModel, ActionPriorityLabel)>();
	public List<AvailableActionModel> RunnerLastRankedActionModels = new List<AvailableActionModel>();

	// New strategies cannot be explored during hint calculations. They can only use
	// what they know or what's been already explored.
	private bool mNewTreesAllowed = true;

	/// <summary>
	/// GetHintResults refuses a query once its counter exceeds 3. Counters start at 0, so up to
	/// four nested queries run per mode and the fifth returns empty.
	/// </summary>
	private const int maxHintRecursionDepth = 3;
	/// <summary>
	/// Running totals of refused queries; they only control how often warnings are logged.
	/// </summary>
	private long outBFSRecursionExceededCount = 0L;
	private long inBFSRecursionExceededCount = 0L;
	/// <summary>
	/// Per-thread depth counters, so parallel queries do not share nesting depth.
	/// </summary>
	private readonly ThreadLocal<int> pendingOutBFSHintsLocal = new ThreadLocal<int>(() => 0);
	private readonly ThreadLocal<int> pendingInBFSHintsLocal = new ThreadLocal<int>(() => 0);

	public CardStrategyHints(CardDatabase db, IStrategy strategy, AiKnowledgeStream corpKnowledgeStream, AiKnowledgeStream runnerKnowledgeStream, StrategyStateCache strategyStateCache, Action<int, float>? onAiProgress=null)
	{
		this.mCardDatabase = db;
		// A strategy of any other type leaves mPlayerSide at its default value.
		if (strategy is CorpStrategy) {
			mPlayerSide = PlayerSide.Corporation;
		} else if (strategy is RunnerStrategy) {
			mPlayerSide = PlayerSide.Runner;
		}
		this.mCorpAiKnowledgeStream = corpKnowledgeStream;
		this.mRunnerAiKnowledgeStream = runnerKnowledgeStream;
		this.mStrategyStateCache = strategyStateCache;
		this.ProgressFunc = onAiProgress;

		// Must exist before AddAttributedHints, which registers callbacks through AddHintFunction.
		this.mHintFunctionLists = new Dictionary<For, List<Func<CardStrategyHintData, List<HintResult>>>>();
		AddAttributedHints();
	}

	private CardStrategyHint AddCardStrategyHint(string cardName) => new CardStrategyHint(this, cardName);

	private void Log(CGameState gameState, string message) {
		// Logging happens only when the session enables AI-thinking logs.
		if (!gameState.HACK_GetGameSession().LogAiThinking) {
			return;
		}
		Utilities.Log("CardStrategyHints: " + message);
	}

	/// <summary>
	/// Appends without checking for duplicates, so the same callback added twice runs twice.
	/// </summary>
	public void AddHintFunction(For forPurpose, Func<CardStrategyHintData, List<HintResult>> hintFunction)
	{
		if (!mHintFunctionLists.ContainsKey(forPurpose))
		{
			mHintFunctionLists[forPurpose] = new List<Func<CardStrategyHintData, List<HintResult>>>();
		}
		mHintFunctionLists[forPurpose].Add(hintFunction);
	}

	public bool AreNewTreesAllowed => mNewTreesAllowed;

	/// <summary>
	/// The flag must not change during a query, because GetHintResults reads it both when it raises
	/// and when it lowers a depth counter.
	/// </summary>
	public void PreventNewTrees() {
		this.mNewTreesAllowed = false;
	}
	public void AllowNewTrees() {
		this.mNewTreesAllowed = true;
	}
	
	private int pendingOutBFSHints {
		get => pendingOutBFSHintsLocal.Value;
		set => pendingOutBFSHintsLocal.Value = value;
	}

	private int pendingInBFSHints {
		get => pendingInBFSHintsLocal.Value;
		set => pendingInBFSHintsLocal.Value = value;
	}

	/// <summary>
	/// Returns true for 1, 10, 100 and so on. Example: 20 becomes 2 after one division, then 2 % 10
	/// is not 0, so false. For 1 the loop is skipped and the result is true.
	/// </summary>
	private static bool IsRecursionExceededLogIteration(long count) {
		if (count <= 0L) {
			return false;
		}
		while (count > 1L) {
			if (count % 10L != 0L) {
				return false;
			}
			count /= 10L;
		}
		return true;
	}

	private readonly ThreadLocal<List<(CardInstance sourceInstance, CardInstance targetInstance)>> _checkingCompatibility = new ThreadLocal<List<(CardInstance,CardInstance)>>(() => new List<(CardInstance, CardInstance)>());

	/// <summary>
	/// Selects the out-of-search or in-search counter from the flag and returns an empty list once
	/// past the cap. Otherwise it concatenates every callback's results in registration order. The
	/// finally block lowers the counter even when a callback throws.
	/// </summary>
	private List<HintResult> GetHintResults(CardStrategyHintData cardStrategyHintData, For forPurpose)
	{
		List<HintResult> hintResults = new List<HintResult>();
		if (AreNewTreesAllowed)
		{
			if (pendingOutBFSHints > maxHintRecursionDepth) {
				outBFSRecursionExceededCount++;
				if (IsRecursionExceededLogIteration(outBFSRecursionExceededCount)) {
					Utilities.Log(string.Format("WARNING: Max recursion depth exceeded for hint queries outside BFS (occurrence #{0})", outBFSRecursionExceededCount));
				}
				return hintResults;
			}
			pendingOutBFSHints++;
		}
		else
		{
			if (pendingInBFSHints > maxHintRecursionDepth) {
				inBFSRecursionExceededCount++;
				if (IsRecursionExceededLogIteration(inBFSRecursionExceededCount)) {
					Utilities.Log(string.Format("WARNING: Max recursion depth exceeded for hint queries during BFS (occurrence #{0})", inBFSRecursionExceededCount));
				}
				return hintResults;
			}
			pendingInBFSHints++;
		}
		try {
			if (mHintFunctionLists.TryGetValue(forPurpose, out List<Func<CardStrategyHintData, List<HintResult>>> hintResultFunctions)) {
				foreach (Func<CardStrategyHintData, List<HintResult>> hintResultFunction in hintResultFunctions) {
					hintResults.AddRange(hintResultFunction(cardStrategyHintData));
				}
			}
		}
		finally
		{
			if (AreNewTreesAllowed) {
				pendingOutBFSHints--;
			} else {
				pendingInBFSHints--;
			}
		}
		return hintResults;
	}

	public Func<GameSession, DecisionResponse, GameSession>? GetFirstSessionResponseOverrideOrNull(GameSession session, DecisionResponse response)
	{
		SessionResponseHintData sessionResponseHintData = new SessionResponseHintData(session, response);
		List<HintResult> hintResults = GetHintResults(sessionResponseHintData, For.OverrideBFSResponseSession);
		if (hintResults.Count == 0)
		{
			return null;
		}
		// No sorting here: the first registered callback's override wins.
		return hintResults.First().SessionResponseOverride;
	}

	public HintResult? GetBestAvailableActionModelsHintResultOrNull(AvailableActionsHintData availableActionsHintData, For forPurpose)
	{
		List<HintResult> hintResults = GetHintResults(availableActionsHintData, forPurpose);
		if (hintResults.Count == 0)
		{
			return null;
		}
		// This overwrites the caller's ForPurposes only after the main query, so only the
		// exclusion callbacks see the single purpose.
		availableActionsHintData.ForPurposes = new HashSet<For> { forPurpose };
		List<AvailableActionModel> excludedActions = new List<AvailableActionModel>();
		foreach (HintResult exclusionHintResult in GetHintResults(availableActionsHintData, For.Exclude)) {
			if (exclusionHintResult.AvailableActionModels is null) {
				continue;
			}
			excludedActions.AddRange(exclusionHintResult.AvailableActionModels);
		}	
		// Results are ordered by three scores. The first result with at least one non-excluded
		// model wins, so results with no models are skipped. Example: A scores 5 but all its
		// models are excluded, B scores 3 with one allowed model, so B is returned.
		return hintResults
			.OrderByDescending(adviceResult => adviceResult.PrimaryScore)
			.ThenByDescending(adviceResult => adviceResult.SecondaryScore)
			.ThenByDescending(adviceResult => adviceResult.TertiaryScore)
			.Where(hr => hr.AvailableActionModels.Any(aam => !excludedActions.Contains(aam)))
			.FirstOrDefault();
	}

	public List<AvailableActionModel>? GetBestAvailableActionModelsOrNull(AvailableActionsHintData availableActionsHintData, For forPurpose)
	{
		return GetBestAvailableActionModelsHintResultOrNull(availableActionsHintData, forPurpose)?.AvailableActionModels;
	}

	public AvailableActionModel? GetBestAvailableActionModelOrNull(AvailableActionsHintData availableActionsHintData, For forPurpose)
	{
		var bestActions = GetBestAvailableActionModelsOrNull(availableActionsHintData, forPurpose);
		if (bestActions is null) {
			return null;
		}
		// An empty model list on the best result also yields null.
		return bestActions.FirstOrDefault();
	}

	public QuantifiedAction? GetBestQuantifiedActionOrNull(AvailableActionsHintData availableActionsHintData, For forPurpose)
	{
		HintResult? hintResult = GetBestAvailableActionModelsHintResultOrNull(availableActionsHintData, forPurpose);
		if (hintResult is null || hintResult.AvailableActionModels.Count < 1)
		{
			return null;
		}
		else
		{
			// The winning result's DoubleValue becomes the action's quantity.
			return new QuantifiedAction(hintResult.AvailableActionModels.First(), hintResult.DoubleValue, new HashSet<For>{ forPurpose});
		}
	}

	public int GetBestSimpleIndex(CardStrategyHintData cardStrategyHintData)
	{
		List<HintResult> hintResults = GetHintResults(cardStrategyHintData, For.SimpleChoice);
		if (hintResults.Count == 0)
		{
			return -1;
		}
		// LINQ ordering is stable, so full ties go to the earliest registered callback.
		return hintResults
			.OrderByDescending(adviceResult => adviceResult.PrimaryScore)
			.ThenByDescending(adviceResult => adviceResult.SecondaryScore)
			.ThenByDescending(adviceResult => adviceResult.TertiaryScore)
			.First()
			.SimpleIndex;
	}

	public int GetBestNumericChoice(CardStrategyHintData cardStrategyHintData)
	{
		List<HintResult> hintResults = GetHintResults(cardStrategyHintData, For.NumericChoice);
		if (hintResults.Count == 0)
		{
			return -1;
		}
		return hintResults
			.OrderByDescending(adviceResult => adviceResult.PrimaryScore)
			.ThenByDescending(adviceResult => adviceResult.SecondaryScore)
			.ThenByDescending(adviceResult => adviceResult.TertiaryScore)
			.First()
			.IntValue;
	}

	public List<CardInstance> GetSingleCardInstancesList(CardStrategyHintData cardStrategyHintData, For forPurpose)
	{
		List<HintResult> hintResults = GetHintResults(cardStrategyHintData, forPurpose);
		if (hintResults.Count == 0) {
			return new List<CardInstance>();
		} else if (hintResults.Count > 1) {
			// Exactly one answering callback is expected; two or more answers throw.
			throw new NotImplementedException("No way to handle multiple hints when single result expected");
		}
		return hintResults[0].CardInstances;
	}

	public int GetSingleIntValue(CardStrategyHintData cardStrategyHintData, For forPurpose, int fallback) {
		List<HintResult> hintResults = GetHintResults(cardStrategyHintData, forPurpose);
		if (hintResults.Count == 0) {
			return fallback;
		} else if (hintResults.Count > 1) {
			throw new NotImplementedException("No way to handle multiple hints when single value expected");
		}
		return hintResults[0].IntValue;
	}

	public bool GetSingleBoolValue(CardStrategyHintData cardStrategyHintData, For forPurpose, bool fallback) {
		List<HintResult> hintResults = GetHintResults(cardStrategyHintData, forPurpose);
		if (hintResults.Count == 0) {
			return fallback;
		} else if (hintResults.Count > 1) {
			throw new NotImplementedException("No way to handle multiple hints when single value expected");
		}
		return hintResults[0].BooleanValue;
	}

	public double GetSingleDoubleValue(CardStrategyHintData cardStrategyHintData, For forPurpose, double fallback) {
		List<HintResult> hintResults = GetHintResults(cardStrategyHintData, forPurpose);
		if (hintResults.Count == 0) {
			return fallback;
		} else if (hintResults.Count > 1) {
			throw new NotImplementedException("No way to handle multiple hints when single value expected");
		}
		return hintResults[0].DoubleValue;
	}

	/// <summary>
	/// This getter and the three below it return the run-path figure cached for the server, or the
	/// fallback for a null server or a missing entry.
	/// </summary>
	public int GetCachedRunDamageOrFallback(Server? server, int fallback) {
		if (server is null) return fallback;
		if (RunnerPathCache.ContainsKey(server.InstanceID)) {
			return RunnerPathCache[server.InstanceID].Damage;
		}
		return fallback;
	}

	public int GetCachedRunnerClickChangeOrFallback(Server? server, int fallback) {
		if (server is null) return fallback;
		if (RunnerPathCache.ContainsKey(server.InstanceID)) {
			return RunnerPathCache[server.InstanceID].RunnerClickChange;
		}
		return fallback;
	}

	public int GetCachedRunnerCreditChangeOrFallback(Server? server, int fallback) {
		if (server is null) return fallback;
		if (RunnerPathCache.ContainsKey(server.InstanceID)) {
			return RunnerPathCache[server.InstanceID].RunnerCreditChange;
		}
		return fallback;
	}

	public int GetCachedTagChangeOrFallback(Server? server, int fallback) {
		if (server is null) return fallback;
		if (RunnerPathCache.ContainsKey(server.InstanceID)) {
			return RunnerPathCache[server.InstanceID].TagChange;
		}
		return fallback;
	}

	/// <summary>
	/// Same pattern as above, reading the per-server strategy cache instead.
	/// </summary>
	public double GetCachedServerPotentialOrFallback(Server? server, double fallback) {
		if (server is null) return fallback;
		double returnValue = fallback;
		if (ServerList.ContainsKey(server.InstanceID)) {
			returnValue = ServerList[server.InstanceID].Potential;
		}
		return returnValue;
	}

	public int GetCachedServerExtraAccessOrFallback(Server? server, int fallback) {
		if (server is null) return fallback;
		int returnValue = fallback;
		if (ServerList.ContainsKey(server.InstanceID)) {
			returnValue = ServerList[server.InstanceID].ExtraAccesses;
		}
		return returnValue;
	}

	public QuantifiedAction? GetCachedServerRunActionPurposesOrNull(Server? server)
	{
		if (server is not null && ServerList.ContainsKey(server.InstanceID))
		{
			return ServerList[server.InstanceID].Best;
		}
		return null;
	}

	/// <summary>
	/// An action naming a card gets action-specific hint data, so card hints can inspect it. Either
	/// way, the action counts as excluded if any exclusion result lists it.
	/// </summary>
	public bool IsActionExcluded(CGameState gameState, List<AvailableActionModel> relevantActions, AvailableActionModel action, HashSet<For> forPurposes) {
		if (action.Card1Id != -1) { // This action may involve specific cards and may warrant seeking card-specific exclusion hints.
			AvailableActionsActionSpecificForPurposesHintData ashdActionSpecific = new AvailableActionsActionSpecificForPurposesHintData(gameState, relevantActions, action, forPurposes);
			return GetHintResults(ashdActionSpecific, For.Exclude).Exists(ehr => ehr.AvailableActionModels?.Contains(action) == true);
		}
		AvailableActionsHintData ashd = new AvailableActionsHintData(gameState, relevantActions);
		return GetHintResults(ashd, For.Exclude).Exists(ehr => ehr.AvailableActionModels?.Contains(action) == true);
	}

	/// <summary>
	/// Only subroutines after the one now resolving are checked, and only those whose broken flag
	/// exists and is false. Matching is a case-insensitive substring test. Example: resolving index
	/// 0, three subroutines, broken = [true, false, true]: only index 1 is tested.
	/// </summary>
	public static bool IsUpcomingUnbrokenSubroutine(CGameState gameState, string keywordPattern) {
		CardInstance? i = gameState.GetEncounteredIce();
		if (i is not null) {
			var engine = gameState.HACK_GetTimingEngine();
			List<string> subroutineList = i?.GetFinalSubroutineTextList();
			int r = engine.GetResolvingSubroutineIndex();
			List<bool> broken = engine.GetBrokenSubroutines();
			for (int j = r +1; j < subroutineList.Count; j++) {
				if (j < broken.Count && broken[j] == false) {
					if ((subroutineList[j] ?? "").Contains(keywordPattern, StringComparison.OrdinalIgnoreCase)) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when any other rezzed ice with the subtype has a subroutine that the selector picks at
	/// Definite certainty.
	/// </summary>
	public static bool IsDefiniteEtrSubroutineOnOtherIce(CGameState gameState, CardInstance currentIce, Subtype targetIceSubtype)
	{
		var allOtherIce = gameState.GetRezzedIce().Where(i => i != currentIce && i.GetFinalSubtypes().Contains(targetIceSubtype)).ToList();
		if (allOtherIce.Count > 0)
		{
			var targetedSubroutines = allOtherIce.SelectMany(i => i.GetFinalSubroutineTextList()).ToList();
			if (targetedSubroutines.Count > 0)
			{
				int chosenSubIndex = StrategySubroutineSelector.ChooseBestSubroutineIndex(gameState, targetedSubroutines, StrategySubroutineSelector.EtrCertainty.Definite);
				if (chosenSubIndex >= 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool IsGivenReasonToDiscardEOT(CGameState gameState, CardInstance targetCard, PlayerSide playerSide)
	{
		// The corp asks active cards and HQ; the runner asks active cards and the revealable grip.
		// The first card that says yes ends the search.
		var cardsOfInterest = (playerSide == PlayerSide.Corporation) ?
			gameState.ActiveCardInstances.Concat(gameState.HQ.Hand).ToList() :
			gameState.ActiveCardInstances.Concat(gameState.GetGripForRevealOrTrash()).ToList();
		foreach (CardInstance ci in cardsOfInterest)
		{
			TargetCardHintData tchd = new TargetCardHintData(gameState, ci, targetCard);
			// GetSingleBoolValue throws if one card yields more than one result.
			bool reasonToDiscard = GetSingleBoolValue(tchd, For.ReasonToDiscardEOT, false);
			if (reasonToDiscard) {
				return true;
			}
		}
		return false;
	}

	public bool IsGivenReasonToTrash(CGameState gameState, CardInstance targetCard, PlayerSide playerSide)
	{
		if (playerSide == PlayerSide.Corporation) {
			// Runner only; a corporation query throws.
			throw new NotImplementedException("IsGivenReasonToTrash is not implemented for Corp");
		} else {
			var cardsOfInterest = gameState.ActiveCardInstances.Concat(gameState.GetGripForPlayOrInstall()).ToList();
			foreach (CardInstance ci in cardsOfInterest) {
				TargetCardHintData tchd = new TargetCardHintData(gameState, ci, targetCard);
				bool reasonToTrash = GetSingleBoolValue(tchd, For.ReasonToTrash, false);
				if (reasonToTrash) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsGivenReasonToForfeit(CGameState gameState, CardInstance targetCard)
	{
		var cardsOfInterest = gameState.ActiveCardInstances.Concat(gameState.HQ.Hand).ToList();
		foreach (CardInstance ci in cardsOfInterest)
		{
			TargetCardHintData tchd = new TargetCardHintData(gameState, ci, targetCard);
			bool reasonToForfeit = GetSingleBoolValue(tchd, For.ReasonToForfeit, false);
			if (reasonToForfeit) {
				return true;
			}
		}
		return false;
	}

	public bool IsCardUsefulFor(CGameState gameState, CardInstance card, For forPurpose)
	{	
		CardSpecificHintData csd = new CardSpecificHintData(gameState, card);
		return GetSingleBoolValue(csd, forPurpose, false);
	}

	public bool IsScoringUpgrade(CGameState gameState, CardInstance card, Server server)
	{	
		CardSpecificServerHintData csd = new CardSpecificServerHintData(gameState, card, server);
		return GetSingleBoolValue(csd, For.ScoringUpgrade, false);
	}

	/// <summary>
	/// Corp path: a draw is unhelpful if the deck is too small, or if it causes more hand overflow
	/// than the remaining clicks can clear. With no clicks left it is also unhelpful if it would
	/// empty the deck, or if HQ looks weaker than R&amp;D. Runner path: helpful while fewer than 3
	/// grip cards can be revealed.
	/// </summary>
	public bool IsDrawEffectHelpfulRightNow(CGameState gameState, PlayerSide playerSide, int amountToDraw=1, int clickCost=0, int cardCost=0)
	{
		if (playerSide == PlayerSide.Corporation)
		{
			if (amountToDraw > gameState.RnD.Deck.Count)
			{
				return false;
			}
			int clicks = gameState.GetRemainingClicks(PlayerSide.Corporation);
			int clicksLeftAfterEffect = clicks - clickCost;
			if (clicks > 0)
			{
				// Example: a hand of 6 with max 5, drawing 1 at no card cost, gives an overflow of
				// 2. With 1 click left after the effect, 1 < 2, so the draw is refused.
				int avoidableHandOverflow = gameState.HQ.Hand.Count - gameState.GetMaxHandSize(PlayerSide.Corporation) + amountToDraw - cardCost;
				if (clicksLeftAfterEffect < avoidableHandOverflow)
				{
					// Try to avoid discarding later when we can draw now and have enough clicks to discard.
					return false;
				}
			}
			if (clicksLeftAfterEffect < 1)
			{
				// If we don't have enough clicks to draw anyway, at least don't draw the whole deck.
				if (amountToDraw == gameState.RnD.Deck.Count)
				{
					return false;
				}
				// If Archives is weaker than its chance of backdooring into HQ or R&D times that
				// server's strength, that server takes Archives' strength. A draw is refused when
				// HQ ends up weaker than R&D.
				double rndStrength = GetServerCurrentProtectionValue(gameState, gameState.RnD);
				double hqStrength = GetServerCurrentProtectionValue(gameState, gameState.HQ);
				double archivesStrength = GetServerCurrentProtectionValue(gameState, gameState.Archives);
				if (archivesStrength < GetChanceArchivesIsBackdoorToHQ(gameState) * hqStrength)
				{
					hqStrength = archivesStrength;
				}
				if (archivesStrength < GetChanceArchivesIsBackdoorToRnD(gameState) * rndStrength)
				{
					rndStrength = archivesStrength;
				}
				if (hqStrength < rndStrength)
				{
					return false;
				}
			}
			return true;
		}
		else
		{
			return gameState.GripCountForRevealOrTrash < 3;
		}

	}

	/// <summary>
	/// Corp path: expenses are the rez costs of unrezzed rezzable installed cards. When tight, ice
	/// counts only where IsEmptyServer is false, and only the three largest costs are summed. When
	/// loose, all costs are summed and the most expensive HQ card is added to the buffer. The
	/// economy is sufficient when credits are at least expenses plus buffer. Runner path: tight
	/// only; the threshold depends on how many servers have ice.
	/// </summary>
	public bool IsSufficientEconomy(CGameState gameState, PlayerSide playerSide, bool tight=true, int buffer=0)
	{
		if (playerSide == PlayerSide.Corporation)
		{
			int totalExpenses = 0;
			if (!tight)
			{
				// Give a wider margin of space that rewards banking extra credits, to allow for
				// unexpected but sensible uses of it by the player, like an extra ICE install.

				if (gameState.HQ.Hand.Count > 0)
				{
					// Replaceable with a CardStrategyHint based solution if desired for more case-specific details.
					buffer += gameState.HQ.Hand.OrderBy(c => c.Info.Cost).Last().Info.Cost;
				}
			}
			List<CardInstance> cards = gameState.GetInstalledCorpCards();
			List<int> cachedRezCosts = new List<int>();
			foreach (CardInstance ci in cards)
			{
				if (ci.IsRezzableType && !ci.IsRezzed)
				{
					if (ci.Info.Type == CardType.ICE)
					{
						if (!IsEmptyServer(gameState, gameState.GetServerByCardInstance(ci)) || !tight)
						{
							cachedRezCosts.Add(gameState.GetRezCost(ci).Credits);
						}
					}
					else
					{
						cachedRezCosts.Add(gameState.GetRezCost(ci).Credits);
					}
				}
			}
			int howMany;
			if (tight)
			{
				howMany = 3;
			}
			else
			{
				howMany = cachedRezCosts.Count;
			}
			// A descending sort makes the loop below sum the largest costs first.
			cachedRezCosts.Sort((a, b) => b.CompareTo(a));
			for (int i = 0; i < cachedRezCosts.Count && i < howMany; i++)
			{
				totalExpenses += cachedRezCosts[i];
			}
			int playerCredits = gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation);
			int opponentCredits = gameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
			// Example: costs [5, 4, 3, 2] summed loose give 14. With 13 corp credits against 5 for
			// the runner, the total is capped to 12, and 13 ≥ 12 passes.
			if (totalExpenses > 12 && playerCredits > opponentCredits)
			{
				totalExpenses = 12;
			}
			if (playerCredits < totalExpenses + buffer)
			{
				return false;
			}
			return true;
		}
		else
		{
			if (!tight)
			{
				throw new NotImplementedException("IsSufficientEconomy \"tight\" not implemented for Runner");
			}
			int economyThreshold = RunnerStrategyParameters.RunnerEconomyThresholdDefault;
			// No iced server and one iced server each get their own threshold parameter; two or
			// more use the default.
			if (gameState.Servers.Count(s => s.Ice.Count > 0) < 1) {
				economyThreshold = RunnerStrategyParameters.RunnerEconomyThresholdNoIce;
			} else if (gameState.Servers.Count(s => s.Ice.Count > 0) < 2) {
				economyThreshold = RunnerStrategyParameters.RunnerEconomyThresholdOneIce;
			}
			// The comparison is strict, so credits equal to threshold plus buffer are not enough.
			return gameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner) > economyThreshold + buffer;
		}
	}

	public static bool IsApproachingAnyServer(CGameState gameState)
	{
		// Approach means the second paid-ability movement window with no ice left to pass in the
		// run.
		return gameState.RunState == RunState.Movement_PaidAbility2 && gameState.IceRemainingInRun == 0;
	}

}
}
