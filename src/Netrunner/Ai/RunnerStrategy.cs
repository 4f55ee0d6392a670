/*
 * Holds the Runner AI's shared state and chooses which cards are worth keeping. The constructor
 * turns on previous-session storage in the game session, initialises the session's AI knowledge
 * streams, casts both of them, and passes them and a new state cache into CardStrategyHints, so
 * those steps must run in that order. Log always records to RecentLog, but it prints only when the
 * session's LogAiThinking flag is set. GetCardsWorthKeeping filters cards with the hints object's
 * checks, and GetSortedCardsWorthKeeping then orders that result by runner priority. An optional
 * static instance can be registered by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai {
public partial class RunnerStrategy : IStrategy {
  readonly CardDatabase mCardDatabase;
  private readonly CGameState mGameState;
  private readonly CardStrategyHints mCardStrategyHints;
  private readonly StrategyStateCache mStrategyStateCache;
  private readonly List<List<string>> mArchivedLog;
  private readonly List<string> mRecentLog;
  public const double RUN_PATH_VALUE_THRESHOLD = 0.1;
  private readonly AiKnowledgeStream mCorpAiKnowledgeStream;
  private readonly AiKnowledgeStream mRunnerAiKnowledgeStream;
  private string mLogicContext;
  private readonly Action<int, float> ProgressFunc;
  public DecisionResponse LastResponse;
  public List<AvailableActionModel> ActionQueue;
  
  public CardStrategyHints HACK_GetCardStrategyHints() { 
    return mCardStrategyHints; 
  }
  
  public List<List<string>> ArchivedLog { 
    get { return mArchivedLog; } 
  }
  
  public List<string> RecentLog { 
    get { return mRecentLog; } 
  }
  
  /// <summary>
  /// Set only by the constructor when setGlobalInstance is true, and reset only by
  /// ClearGlobalInstance.
  /// </summary>
  private static RunnerStrategy globalInstance;

  public AiKnowledgeStream CorpKnowledgeStream {
    get { return mCorpAiKnowledgeStream; }
  }

  public AiKnowledgeStream RunnerKnowledgeStream {
    get { return mRunnerAiKnowledgeStream; }
  }

  public static RunnerStrategy GetGlobalInstance() {
    if (globalInstance == null) {
      throw new InvalidOperationException("Can't call for static instance, none has been set.");
    }

    return globalInstance;
  }

  /// <summary>
  /// Same lookup as GetGlobalInstance, but returns null instead of throwing when no instance is
  /// registered.
  /// </summary>
  public static RunnerStrategy GetGlobalInstanceOrNull() {
    if (globalInstance == null) {
      return null;
    }

    return GetGlobalInstance();
  }

  public static void ClearGlobalInstance() {
    globalInstance = null;
  }

  public RunnerStrategy(CardDatabase db, CGameState gameState, Action<int, float> onAiProgress = null, bool setGlobalInstance = false) {
    mCardDatabase = db;
    mGameState = gameState;
    mGameState.HACK_GetGameSession().StorePreviousSessions = true;
    mStrategyStateCache = new StrategyStateCache();
    mArchivedLog = new List<List<string>>();
    mRecentLog = new List<string>();
    mLogicContext = "";
    ProgressFunc = onAiProgress;
    ActionQueue = new List<AvailableActionModel>();

    // The streams are created here before they are read; the explicit casts throw
    // InvalidCastException if the session holds another stream type.
    mGameState.HACK_GetGameSession().InitialiseAiKnowledgeStreams();
    mCorpAiKnowledgeStream = (AiKnowledgeStream) mGameState.HACK_GetGameSession().CorpAiKnowledgeEventStream;
    mRunnerAiKnowledgeStream = (AiKnowledgeStream) mGameState.HACK_GetGameSession().RunnerAiKnowledgeEventStream;
    mCardStrategyHints = new CardStrategyHints(db, this, mCorpAiKnowledgeStream,
                                               mRunnerAiKnowledgeStream, mStrategyStateCache, null);
    
    // A second registering constructor throws until ClearGlobalInstance is called. By then this
    // object and the session changes above already exist.
    if (setGlobalInstance) {
      if (globalInstance != null) {
        throw new InvalidOperationException("Not thread-safe, limit to one instance at a time.");
      }

      globalInstance = this;
    }
  }


  /// <summary>
  /// RecentLog gets every message, even when printing is off. With a context of "Run", the printed
  /// line is "Runner AI, Run: message".
  /// </summary>
  void Log(string message) {
    mRecentLog.Add(message);

    if (!mGameState.HACK_GetGameSession().LogAiThinking) {
      return;
    }

    Utilities.Log("Runner AI" + (mLogicContext != "" ? ", " + mLogicContext : "") + ": " + message);
  }

  /// <summary>
  /// Filtering runs first, so only kept cards are ranked, and the hints return a sorted copy.
  /// </summary>
  private List<CardInstance> GetSortedCardsWorthKeeping(List<CardInstance> cards) {
    List<CardInstance> cardsWorthKeeping = GetCardsWorthKeeping(cards);
    return mCardStrategyHints.GetCopyOfCardListSortedByRunnerPriority(mGameState, cardsWorthKeeping);
  }

  private List<CardInstance> GetCardsWorthKeeping(List<CardInstance> cards) {
    // Breaker and console subtypes the Runner still lacks after the loop below removes the covered
    // ones.
    List<Subtype> criticalSubtypes = new List<Subtype>() {
        Subtype.Console,
        Subtype.Fracter,
        Subtype.Decoder,
        Subtype.Killer
    };
    List<CardInstance> cardsOwnedOrCouldBeProvidedOnDemand =
        mGameState.GetInstalledRunnerCards().Concat(
            mCardStrategyHints.GetCardsThatCouldBeProvidedOnDemand(mGameState)).ToList();
    // Installed cards and cards that could be provided on demand both count as covered. The inner
    // loop walks backwards so RemoveAt does not skip entries. For example, an installed Fracter
    // and Killer leave Console and Decoder.
    foreach (CardInstance card in cardsOwnedOrCouldBeProvidedOnDemand) {
      List<Subtype> finalSubtypes = card.GetFinalSubtypes();
      for (int i = criticalSubtypes.Count-1; i > -1; i--) {
        if (finalSubtypes.Contains(criticalSubtypes[i])) {
          criticalSubtypes.RemoveAt(i);
        }
      }
    }
    
    // True when some essential breaker subtype is absent from the owned and providable cards, with
    // no exclusions passed.
    bool atRiskFromUnbreakableIce = CardStrategyHints
                                    .GetEssentialBreakerSubtypesNotInGripOrExclusions(
                                        mGameState, cardsOwnedOrCouldBeProvidedOnDemand,
                                        null).Count > 0;

    List<CardInstance> cardsWorthKeeping = new List<CardInstance>();
    foreach (CardInstance card in cards) {
      bool isWorthKeeping = false;
      // A card that fails the basic wasteful-install check is dropped, whatever rules below would
      // say.
      if (!mCardStrategyHints.IsBasicWastefulInstallCheckPassed(mGameState, card, new List<AvailableActionModel>(), null)) {
        continue;
      }
      isWorthKeeping = mCardStrategyHints.IsCardUsefulFor(mGameState, card, For.WorthKeeping);
      List<Subtype> subtypes = card.GetFinalSubtypes();
      // Filling a missing critical subtype makes a card worth keeping even if IsCardUsefulFor said
      // no.
      if (criticalSubtypes.Any(a => subtypes.Contains(a))) {
        isWorthKeeping = true;
      }
      
      // When essential breakers are missing, AI and Trojan cards, and icebreakers that are not
      // Decoder, Fracter or Killer, are also kept.
      if (atRiskFromUnbreakableIce) {
        if (subtypes.Contains(Subtype.AI) || subtypes.Contains(Subtype.Trojan)) {
          isWorthKeeping = true;
        } else if (subtypes.Contains(Subtype.Icebreaker) && 
            (!subtypes.Contains(Subtype.Decoder) &&
             !subtypes.Contains(Subtype.Fracter) &&
             !subtypes.Contains(Subtype.Killer))) {
          isWorthKeeping = true;
        }
      }
      
      // Only one card per title is kept: the first in input order.
      if (isWorthKeeping && 
          !cardsWorthKeeping.Any(
              c => c != card && c.Info.Title == card.Info.Title)
         ) {
        cardsWorthKeeping.Add(card);
      }
    }

    return cardsWorthKeeping;
  }
}
}
