/*
 * Holds the whole mutable state of a match between the Corporation and the Runner: card zones,
 * servers, counters, credits, clicks, trace and psi data, histories and the basic actions. It also
 * answers rules queries over that state. Most derived values, such as hand size, memory, link,
 * clicks, costs and access limits, start from a fixed base and fold in modifiers from the list
 * GetStateEffects builds. That list stays cached until MarkStateEffectDirty is called. Run,
 * encounter, breach and active-player facts are read through the session's TimingEngine. Convert
 * copies the state into a ConversionContext's game state, remapping card, server, ability and
 * effect references.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Netrunner.Engine
{
    public class CGameState
    {
        /// <summary>
        /// Session that owns this state. The private TimingEngine, RulesInterface and CardDatabase
        /// properties read through it on every access, so it must be set before any of them is
        /// used; the constructor sets it.
        /// </summary>
        private GameSession mGameSession;

        /// <summary>
        /// Use this for ALL random numbers in the game state so that the game remains deterministic across multiple clients.
        /// </summary>
        public System.Random RNG;

        /// <summary>
        /// This is necessary to seed the GameSession.RNG, which should be used when in the constructor for any other object used by the GameState.
        /// </summary>
        public int RandomSeed;

        /// <summary>
        /// Shared source of instance ids for servers, cards and basic abilities. Every draw
        /// advances it, so the ids a caller receives depend on how many were drawn before.
        /// </summary>
        public IdGenerator IdGenerator = new IdGenerator();

        /// <summary>
        /// Post-incremented by GetNextCardIndex, so the first card created gets index 0.
        /// </summary>
        private ushort mNextCardIndex;
        /// <summary>
        /// Pre-incremented by GetNextTimestamp, so the first timestamp handed out is 1.
        /// </summary>
        private ulong mNextTimestamp; // long! or we might run out of cards after like 18.4 quintillion!! 

        /// <summary>
        /// Every card instance in the match, in the order added. GetInstanceFromId, HostCard,
        /// GetStateEffects and the scope cleanups scan this list, while ActiveCardInstances is the
        /// set consulted for card credit sources, blocked pools and lose-all-abilities effects.
        /// </summary>
        public List<CardInstance> AllCardInstances = new List<CardInstance>();
        public HashSet<CardInstance> ActiveCardInstances = new HashSet<CardInstance>();

        public Dictionary<int, int> IdChanges = new Dictionary<int, int>();

        /// <summary>
        /// The three central servers are created by the constructor. Servers lists them as
        /// Archives, RnD, HQ, followed by RemoteServers.
        /// </summary>
        public HQ HQ;
        public RnD RnD;
        public Archives Archives;
        /* Keeping this as a list for now because it makes the code less awkward, and the server limit might be increased in the future.*/
        public List<RemoteServer> RemoteServers = new List<RemoteServer>();

        public string HACK_ForceHQAccessByTitleIfPossible = "";

        public GameSession HACK_GetGameSession()
        {
            return mGameSession;
        }

        /// <summary>
        /// Read from the session on every access rather than cached, so it always reflects the
        /// session's current TimingEngine.
        /// </summary>
        private TimingEngine TimingEngine
        {
            get
            {
                return mGameSession.TimingEngine;
            }
        }

        public TimingEngine HACK_GetTimingEngine()
        {
            return TimingEngine;
        }
        private CRulesInterface RulesInterface
        {
            get
            {
                return mGameSession.RulesInterface;
            }
        }
        private CardDatabase CardDatabase
        {
            get
            {
                return mGameSession.CardDatabase;
            }
        }
        /// <summary>
        /// Each call advances the shared IdGenerator. The constructor, CreateDecks and
        /// SpawnBasicAbilities all draw from it, so their ids depend on the order they run in.
        /// </summary>
        public int GetNextId()
        {
            return IdGenerator.GetNextId();
        }
        public UInt16 GetNextCardIndex()
        {
            return mNextCardIndex++;
        }
        /// <summary>
        /// Pre-increment: the counter is advanced before it is returned, so consecutive calls give
        /// 1, 2, 3 and so on.
        /// </summary>
        public ulong GetNextTimestamp()
        {
            return ++mNextTimestamp;
        }

        /// <summary>
        /// Grip is private, so outside this class these two methods are the only way to change it.
        /// </summary>
        public void REMOVE_CARD_FROM_GRIP_INTERNAL(CardInstance card)
        {
            Grip.Remove(card);
        }

        public void ADD_CARD_TO_GRIP_INTERNAL(CardInstance card)
        {
            Grip.Add(card);
        }

        /// <summary>
        /// Null until assigned. IsDeckLegal reports IdentityMissing while the relevant one is null,
        /// and GetWinningTotal dereferences RunnerId.
        /// </summary>
        public CardInstance CorpId = null;
        public CardInstance RunnerId = null;
        public CardInstance Current = null;

        /// <summary>
        /// Installed Runner cards. GetInstalledRunnerCards, the memory checks and
        /// BasicAction_TagTrash's target list all read this list.
        /// </summary>
        public List<CardInstance> Rig = new List<CardInstance>();
        private List<CardInstance> Grip = new List<CardInstance>();
        /// <summary>
        /// Index 0 is the top card, as StackTop reads it. IsDeckLegal validates the Runner deck
        /// from this list.
        /// </summary>
        public List<CardInstance> Stack = new List<CardInstance>();
        public List<CardInstance> Heap = new List<CardInstance>();

        public List<CardInstance> CorpScorePile = new List<CardInstance>();
        public List<CardInstance> RunnerScorePile = new List<CardInstance>();

        public List<CardInstance> CorpExile = new List<CardInstance>();
        public List<CardInstance> RunnerExile = new List<CardInstance>();

        public List<CardInstance> SetAside = new List<CardInstance>();
        public Dictionary<int, CardInstance> Revealed = new Dictionary<int, CardInstance>();

        public Dictionary<int, List<CardInstance>> CorpLookedAt = new Dictionary<int, List<CardInstance>>();
        public Dictionary<int, List<CardInstance>> RunnerLookedAt = new Dictionary<int, List<CardInstance>>();

        public List<CardInstance> SearchCardPool;
        public SearchEffect.SearchParams SearchParams;

        /// <summary>
        /// Abilities waiting to trigger later. RemoveScopedTriggers drops the ones whose
        /// DelayedTriggerDuration matches the scope that is ending.
        /// </summary>
        public List<Ability> DelayedTriggers = new List<Ability>();

        /// <summary>
        /// State effects not attached to a card. GetStateEffects always appends them after the card
        /// effects, without the static-ability filtering that card effects get. RemoveScopedStates
        /// removes them by scope, while CleanupExpiredExtendedStates leaves them untouched.
        /// </summary>
        public List<StateEffect> GlobalStateEffects = new List<StateEffect>();

        public string Prompt = "";
        public string OpponentPrompt = "";
        public string PassInformation = "";

        /// <summary>
        /// MoveRecordsToLastTurn moves TurnHistory into LastTurnHistory. RunHistory slices
        /// TurnHistory.
        /// </summary>
        public History TurnHistory;
        public History LastTurnHistory;

        /// <summary>
        /// Returns a copy, so callers can reveal or trash from it while Grip itself changes. Unlike
        /// the play/install view, it contains no extra cards from state effects.
        /// </summary>
        public List<CardInstance> GetGripForRevealOrTrash()
        {
            return new List<CardInstance>(Grip);
        }
        public int GripCountForRevealOrTrash
        {
            get
            {
                return Grip.Count;
            }
        }
        /// <summary>
        /// Starts from a copy of Grip and appends, in GetStateEffects order, any extra cards that
        /// each state effect offers for playing or installing. Effects that return null add
        /// nothing.
        /// </summary>
        public List<CardInstance> GetGripForPlayOrInstall()
        {
            List<CardInstance> cards = new List<CardInstance>(Grip);
            foreach (StateEffect state in GetStateEffects())
            {
                List<CardInstance> extra = state.GetExtraCardsForPlayOrInstall();
                if (extra != null)
                {
                    cards.AddRange(extra);
                }
            }
            return cards;
        }
        /// <summary>
        /// Builds the whole play/install list just to count it, so the count includes cards added
        /// by state effects.
        /// </summary>
        public int GripCountForPlayOrInstall
        {
            get
            {
                return GetGripForPlayOrInstall().Count;
            }
        }
        /// <summary>
        /// Finds the latest RunStartRecord of this turn and the last RunEndRecord belonging to the
        /// same run, then slices TurnHistory between their timestamps. While that run has no end
        /// record, the end timestamp passed is null. With no run this turn, a fresh History is
        /// returned.
        /// </summary>
        public History RunHistory
        {
            get
            {
                RunStartRecord runStart = TurnHistory.LastOfTypeOrNull<RunStartRecord>();

                if (runStart == null)
                {
                    return new History(this);
                }

                RunEndRecord runEnd = TurnHistory.OfType<RunEndRecord>().LastOrDefault(r => r.Run == runStart.Run);

                return TurnHistory.Slice(runStart.Timestamp, runEnd?.Timestamp);
            }
        }

        /// <summary>
        /// Assigned only by SpawnBasicAbilities through the private setters. Convert copies them by
        /// reference.
        /// </summary>
        public Ability BasicAction_RunnerDraw { get; private set; }
        public Ability BasicAction_CorpDraw { get; private set; }

        public Ability BasicAction_RunnerCredit { get; private set; }
        public Ability BasicAction_CorpCredit { get; private set; }

        public Ability BasicAction_RunnerWish { get; private set; }
        public Ability BasicAction_CorpWish { get; private set; }

        public Ability BasicAction_ShakeTag { get; private set; }
        public Ability BasicAction_PurgeVirusCounters { get; private set; }
        public Ability BasicAction_TagTrash { get; private set; }

        public Ability BasicTrash { get; private set; }

        /// <summary>
        /// Convert copies the numbers and TraceState as they are, and remaps TraceAssociatedAbility
        /// and TraceSource through the context.
        /// </summary>
        public TraceState TraceState;
        public int TraceBaseStrength;
        public int TraceCorpBoost;
        public int TraceRunnerBoost;
        public Ability TraceAssociatedAbility;
        public TraceEffect TraceSource;

        public PsiState PsiState;
        public int CorpPsiBid;
        public int RunnerPsiBid;
        public PsiEffect PsiSource;


        /// <summary>
        /// GetRemainingClicks subtracts spent and lost clicks from GetFinalClickCount. For example,
        /// RunnerClickPool 4, one state effect adding 1, 2 clicks spent and 1 lost gives 4 + 1 - 2
        /// - 1 = 2.
        /// </summary>
        public int RunnerClicksSpent = 0;
        public int CorpClicksSpent = 0;
        public int RunnerClicksLost = 0;
        public int CorpClicksLost = 0;

        /// <summary>
        /// Base clicks per turn before state-effect modifiers: 4 for the Runner, 3 for the
        /// Corporation.
        /// </summary>
        public int RunnerClickPool = 4;
        public int CorpClickPool = 3;

        public int CorpModifyAllottedClicksNextTurn;
        public int RunnerModifyAllottedClicksNextTurn;

        /// <summary>
        /// These are raw counts. IsRunnerTagged can also return true with 0 Tags when a state
        /// effect says so. Each point of CoreDamage lowers the Runner's maximum hand size by one,
        /// and GetTotalBadPublicity adds state modifiers to BadPublicity.
        /// </summary>
        public int Tags = 0;
        public int CoreDamage = 0;
        public int BadPublicity = 0;

        /// <summary>
        /// Both players start with 5 credits. RunnerBadPublicityCredits are kept apart so
        /// GetLegalCreditSources can offer them as a separate source.
        /// </summary>
        public int RunnerCredits = 5;
        public int RunnerBadPublicityCredits = 0;
        public int CorpCredits = 5;

        public int TurnNumber;

        public Server MarkedServer;

        /// <summary>
        /// Cache built by GetStateEffects. The flag starts true so the first call builds the list,
        /// and MarkStateEffectDirty or Convert force a rebuild on the next call.
        /// </summary>
        private List<StateEffect> mCachedStateEffects;
        private bool mStateEffectsDirty = true;


        public int IceRemainingInRun;


        /// <summary>
        /// Creates the central servers, drawing ids in the order Archives, RnD, HQ. They therefore
        /// take the first three ids of this state's fresh IdGenerator. AllCardInstances is replaced
        /// with a new empty list, and both histories start fresh.
        /// </summary>
        public CGameState(GameSession gs)
        {
            mGameSession = gs;
            Archives = new Archives(gs, GetNextId());
            RnD = new RnD(gs, GetNextId());
            HQ = new HQ(gs, GetNextId());
            AllCardInstances = new List<CardInstance>();
            TurnHistory = new History(this);
            LastTurnHistory = new History(this);
        }

        /// <summary>
        /// Writes this state into context.GameState instead of returning a new object.
        /// InitCardInstanceConversion receives the card count before any card list is mapped. Each
        /// card, server, ability and effect reference is then translated through the context, so
        /// the copy refers to its own objects.
        /// </summary>
        public void Convert(ConversionContext context)
        {
            CGameState result = context.GameState;
            result.RandomSeed = RandomSeed;
            // A new Random seeded from RandomSeed. The copy's random sequence therefore starts
            // from the seed, not from the point this RNG has reached.
            result.RNG = new System.Random(RandomSeed);

            result.IdGenerator = new IdGenerator(IdGenerator);
            result.mNextCardIndex = mNextCardIndex;
            result.mNextTimestamp = mNextTimestamp;

            // Must run before the GetCardInstance and GetCardInstanceList calls below, which map
            // cards using the conversion it initialises.
            context.InitCardInstanceConversion(AllCardInstances.Count);
            result.AllCardInstances = context.GetCardInstanceList(AllCardInstances);
            result.ActiveCardInstances = new HashSet<CardInstance>(context.GetCardInstanceList(ActiveCardInstances.ToList()));
            result.IdChanges = new Dictionary<int, int>(IdChanges);

            result.HQ = context.GetServer<HQ>(HQ);
            result.RnD = context.GetServer<RnD>(RnD);
            result.Archives = context.GetServer<Archives>(Archives);
            result.RemoteServers = context.GetServerList(RemoteServers);

            result.Rig = context.GetCardInstanceList(Rig);
            result.Grip = context.GetCardInstanceList(Grip);
            result.Stack = context.GetCardInstanceList(Stack);
            result.Heap = context.GetCardInstanceList(Heap);
            result.CorpScorePile = context.GetCardInstanceList(CorpScorePile);
            result.RunnerScorePile = context.GetCardInstanceList(RunnerScorePile);

            result.CorpExile = context.GetCardInstanceList(CorpExile);
            result.RunnerExile = context.GetCardInstanceList(RunnerExile);

            result.CorpId = context.GetCardInstance(CorpId);
            result.RunnerId = context.GetCardInstance(RunnerId);
            result.Current = context.GetCardInstance(Current);

            result.SetAside = context.GetCardInstanceList(SetAside);
            // These dictionaries are rebuilt key by key, so each value points at the converted
            // card or converted list while the keys stay the same.
            result.Revealed = Revealed.ToDictionary(kvp => kvp.Key, kvp => context.GetCardInstance(kvp.Value));
            result.CorpLookedAt = CorpLookedAt.ToDictionary(kvp => kvp.Key, kvp => context.GetCardInstanceList(kvp.Value));
            result.RunnerLookedAt = RunnerLookedAt.ToDictionary(kvp => kvp.Key, kvp => context.GetCardInstanceList(kvp.Value));

            result.SearchCardPool = context.GetCardInstanceList(SearchCardPool);
            // SearchParams is assigned directly rather than converted through the context.
            result.SearchParams = SearchParams;

            result.DelayedTriggers = context.GetAbilityList(DelayedTriggers);

            result.GlobalStateEffects = context.GetStateEffectList(GlobalStateEffects);

            result.TurnHistory = TurnHistory.Convert(context);
            result.LastTurnHistory = LastTurnHistory.Convert(context);

            result.Prompt = Prompt;
            result.OpponentPrompt = OpponentPrompt;
            result.PassInformation = PassInformation;

            result.TraceState = TraceState;
            result.TraceBaseStrength = TraceBaseStrength;
            result.TraceCorpBoost = TraceCorpBoost;
            result.TraceRunnerBoost = TraceRunnerBoost;
            result.PsiState = PsiState;
            result.CorpPsiBid = CorpPsiBid;
            result.RunnerPsiBid = RunnerPsiBid;
            result.TraceAssociatedAbility = context.GetAbility(TraceAssociatedAbility);
            result.TraceSource = (TraceEffect)context.GetRulesEffect(TraceSource);
            result.PsiSource = (PsiEffect)context.GetRulesEffect(PsiSource);

            result.MarkedServer = context.GetServer<Server>(MarkedServer);
            // The cached effect list is not copied. Marking it dirty makes the copy rebuild its
            // list from its own cards on first use.
            result.mStateEffectsDirty = true;

            result.RunnerClicksSpent = RunnerClicksSpent;
            result.CorpClicksSpent = CorpClicksSpent;

            result.RunnerClicksLost = RunnerClicksLost;
            result.CorpClicksLost = CorpClicksLost;

            result.RunnerClickPool = RunnerClickPool;
            result.CorpClickPool = CorpClickPool;

            result.CorpModifyAllottedClicksNextTurn = CorpModifyAllottedClicksNextTurn;
            result.RunnerModifyAllottedClicksNextTurn = RunnerModifyAllottedClicksNextTurn;

            result.Tags = Tags;
            result.CoreDamage = CoreDamage;
            result.BadPublicity = BadPublicity;

            result.RunnerCredits = RunnerCredits;
            result.RunnerBadPublicityCredits = RunnerBadPublicityCredits;
            result.CorpCredits = CorpCredits;

            result.TurnNumber = TurnNumber;
            result.IceRemainingInRun = IceRemainingInRun;

            // The basic abilities are shared by reference with this state, not remapped through
            // the context.
            result.BasicAction_RunnerDraw = BasicAction_RunnerDraw;
            result.BasicAction_CorpDraw = BasicAction_CorpDraw;

            result.BasicAction_RunnerCredit = BasicAction_RunnerCredit;
            result.BasicAction_CorpCredit = BasicAction_CorpCredit;

            result.BasicAction_RunnerWish = BasicAction_RunnerWish;
            result.BasicAction_CorpWish = BasicAction_CorpWish;

            result.BasicAction_ShakeTag = BasicAction_ShakeTag;
            result.BasicAction_PurgeVirusCounters = BasicAction_PurgeVirusCounters;
            result.BasicAction_TagTrash = BasicAction_TagTrash;

            result.BasicTrash = BasicTrash;
        }

        /// <summary>
        /// Creates one card instance per name, Runner deck first and then Corp deck, each taking
        /// the next id and card index. Identity cards move to their side's identity zone, and every
        /// other card goes to Stack or R&amp;D in list order.
        /// </summary>
        public void CreateDecks(List<string> runnerDeck, List<string> corpDeck)
        {
            foreach (string cardName in runnerDeck)
            {
                var newCard = new CardInstance(
                    CardDatabase.GetCardInfoFromName(cardName),
                    TimingEngine,
                    this,
                    GetNextId(),
                    GetNextCardIndex());
                if (newCard.Info.Type == CardType.Identity)
                {
                    RulesInterface.MOVE_CARD_INTERNAL(newCard, CardInstanceZoneType.RunnerId);
                }
                else
                {
                    RulesInterface.MOVE_CARD_INTERNAL(newCard, CardInstanceZoneType.Stack);
                }
            }

            foreach (string cardName in corpDeck)
            {
                CardInstance newCard = new CardInstance(
                    CardDatabase.GetCardInfoFromName(cardName),
                    TimingEngine,
                    this,
                    GetNextId(),
                    GetNextCardIndex());
                if (newCard.Info.Type == CardType.Identity)
                {
                    RulesInterface.MOVE_CARD_INTERNAL(newCard, CardInstanceZoneType.CorpId);
                }
                else
                {
                    RulesInterface.MOVE_CARD_INTERNAL(newCard, CardInstanceZoneType.RnD);
                }
            }
        }

        /// <summary>
        /// Builds the fixed basic actions for both players. Each CreateBasicAction call draws an
        /// id, so these abilities receive ids in the order written here.
        /// </summary>
        public void SpawnBasicAbilities()
        {
            BasicAction_RunnerDraw = CreateBasicAction(Costs.ONE_CLICK, PlayerSide.Runner)
                .Instruction()
                .Effects((data) => new DrawCardsEffect(PlayerSide.Runner, 1));
            BasicAction_CorpDraw = CreateBasicAction(Costs.ONE_CLICK, PlayerSide.Corporation)
                .Instruction()
                .Effects((data) => new DrawCardsEffect(PlayerSide.Corporation, 1));
            BasicAction_RunnerCredit = CreateBasicAction(Costs.ONE_CLICK, PlayerSide.Runner)
                .Instruction()
                .Effects((data) => new GainCreditsEffect(PlayerSide.Runner, 1));
            BasicAction_CorpCredit = CreateBasicAction(Costs.ONE_CLICK, PlayerSide.Corporation)
                .Instruction()
                .Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 1));
            // Costs Costs.SHAKE_TAG, removes one tag, and is tagged Basic_ShakeTag so other code
            // can find it by tag.
            BasicAction_ShakeTag = CreateBasicAction(Costs.SHAKE_TAG, PlayerSide.Runner)
                .Tag(AbilityTag.Basic_ShakeTag)
                .Instruction()
                .Effects((data) => new RemoveTagEffect(1));
            BasicAction_PurgeVirusCounters = CreateBasicAction(Costs.PURGE, PlayerSide.Corporation)
                .Instruction()
                .Effects((data) => new PurgeVirusCountersEffect());

            // The targets are the Runner's installed resources. The Corp picks one, and it is
            // trashed with the CorpTrashesResource reason.
            BasicAction_TagTrash = CreateBasicAction(Costs.TRASH_RESOURCE, PlayerSide.Corporation)
                .Tag(AbilityTag.Basic_TagTrash)
                .Instruction()
                .Targets_CorpPicksOneOf(data => data.GameState.Rig.Where(c => c.Info.Type == CardType.Resource))
                .Effects((data) => new TrashEffect(data.GetTarget(), false, TrashReason.CorpTrashesResource));

            // Costs nothing and only meets its condition while a card is being accessed. It
            // trashes the accessed card with the Access reason.
            BasicTrash = CreateBasicAction(Costs.NONE, PlayerSide.Runner)
                .AbilityCondition(data => data.GameState.AccessedCard != null)
                .Access()
                .Instruction()
                .Effects(data => new TrashEffect(data.GameState.AccessedCard, true, TrashReason.Access));

            // The wish abilities ask their controller for a card name, resolve it through the card
            // database and carry the Dev_Wish tag.
            BasicAction_RunnerWish = CreateBasicAction(Costs.NONE, PlayerSide.Runner)
                .Tag(AbilityTag.Dev_Wish)
                .Instruction()
                .Choice((data) => new Protocol.SelectCardNameRequest() { DecidingPlayer = PlayerSide.Runner, })
                .Effects((data) => new WishEffect(mGameSession.CardDatabase.GetCardInfoFromName(data.GetCardName())));
            BasicAction_CorpWish = CreateBasicAction(Costs.NONE, PlayerSide.Corporation)
                .Tag(AbilityTag.Dev_Wish)
                .Instruction()
                .Choice((data) => new Protocol.SelectCardNameRequest() { DecidingPlayer = PlayerSide.Corporation, })
                .Effects((data) => new WishEffect(mGameSession.CardDatabase.GetCardInfoFromName(data.GetCardName())));
        }

        /// <summary>
        /// Common base for every basic action: type Basic, a fresh id, the given activation cost
        /// and the given controller.
        /// </summary>
        private Ability CreateBasicAction(Costs costs, PlayerSide side)
        {
            return new Ability()
            {
                AbilityType = AbilityType.Basic,
                AbilityId = GetNextId(),
                ActivationCost = costs,
                Controller = side
            };
        }
        /// <summary>
        /// Any state effect that rejects the side's deck returns IllegalDeck before any other check
        /// runs. After that, the identity, minimum size and each card are checked in order, and the
        /// first failure is returned, so a deck with several problems reports only the first one
        /// found.
        /// </summary>
        public DeckLegalityResult IsDeckLegal(PlayerSide playerside)
        {
            foreach(StateEffect state in GetStateEffects())
            {
                if (!state.IsDeckLegal(playerside)) return DeckLegalityResult.IllegalDeck;
            }

            if (playerside == PlayerSide.Corporation)
            {
                if (CorpId == null)
                {
                    return DeckLegalityResult.IdentityMissing;
                }

                if (CorpId.Info.MinimumDeckSize > RnD.Deck.Count)
                {
                    return DeckLegalityResult.DeckUnderMinimumSize;
                }

                int influenceCount = 0;
                int agendaValue = 0;
                // Per-card checks return on the first failing card. The copy-limit test counts
                // every card sharing this card's title and compares that count against this card's
                // own limit.
                foreach (CardInstance ci in RnD.Deck)
                {
                    if (ci.Info.Type == CardType.Event || ci.Info.Type == CardType.Hardware || ci.Info.Type == CardType.Program || ci.Info.Type == CardType.Resource)
                    {
                        return DeckLegalityResult.RunnerCardInCorpDeck;
                    }

                    if (ci.Info.Type == CardType.Identity)
                    {
                        return DeckLegalityResult.TooManyIdentities;
                    }

                    if (ci.Info.Type == CardType.Agenda)
                    {
                        // Agendas must match the identity's faction or be neutral Corp. Their
                        // printed points accumulate for the agenda-density check below.
                        if (ci.Info.Faction != CorpId.Info.Faction && ci.Info.Faction != Faction.NeutralCorp)
                        {
                            return DeckLegalityResult.OutOfFactionAgenda;
                        }
                        agendaValue += ci.Info.AgendaPoints;
                    }

                    if (ci.CardRules.GetLimitPerDeck() < RnD.Deck.FindAll(a => a.Info.Title == ci.Info.Title).Count)
                    {
                        return DeckLegalityResult.TooManyCopiesOfACard;
                    }

                    // Influence is charged for every card whose faction differs from the
                    // identity's, using the card's final influence cost.
                    if (ci.Info.Faction != CorpId.Info.Faction)
                    {
                        influenceCount += ci.GetFinalInfluenceCost();
                    }
                }

                if (influenceCount > CorpId.Info.InfluenceLimit)
                {
                    return DeckLegalityResult.OverInfluenceLimit;
                }

                // Integer division on both sides. A 44-card deck gives 44 / 5 = 8. With 18 agenda
                // points the right side is 9 - 1 = 8, and 8 > 8 is false, so the deck passes. With
                // 16 points the right side is 7, so the deck fails.
                if (RnD.Deck.Count / 5 > (agendaValue / 2) - 1)
                {
                    return DeckLegalityResult.InsufficientAgendas;
                }

                return DeckLegalityResult.LegalDeck;
            }
            else if (playerside == PlayerSide.Runner)
            {
                if (RunnerId == null)
                {
                    return DeckLegalityResult.IdentityMissing;
                }

                // The Runner branch repeats the Corp checks without the agenda rules, using Stack
                // and RunnerId.
                if (RunnerId.Info.MinimumDeckSize > Stack.Count)
                {
                    return DeckLegalityResult.DeckUnderMinimumSize;
                }

                var influenceCount = 0;
                foreach (CardInstance ci in Stack)
                {
                    if (ci.Info.Type == CardType.Agenda || ci.Info.Type == CardType.Asset || ci.Info.Type == CardType.ICE || ci.Info.Type == CardType.Operation)
                    {
                        return DeckLegalityResult.CorpCardInRunnerDeck;
                    }

                    if (ci.Info.Type == CardType.Identity)
                    {
                        return DeckLegalityResult.TooManyIdentities;
                    }

                    if (ci.CardRules.GetLimitPerDeck() < Stack.FindAll(a => a.Info.Title == ci.Info.Title).Count)
                    {
                        return DeckLegalityResult.TooManyCopiesOfACard;
                    }

                    if (ci.Info.Faction != RunnerId.Info.Faction)
                    {
                        influenceCount += ci.GetFinalInfluenceCost();
                    }
                }

                if (influenceCount > RunnerId.Info.InfluenceLimit)
                {
                    return DeckLegalityResult.OverInfluenceLimit;
                }

                return DeckLegalityResult.LegalDeck;
            }

            // Reached only for PlayerSide values other than Corporation and Runner.
            return DeckLegalityResult.DeckValidationCalledOnNonPlayer;
        }

        /// <summary>
        /// A new list is built on every access, so adding to or removing from it does not change
        /// RemoteServers.
        /// </summary>
        public List<Server> Servers { get
            {
                var servers = new List<Server>() { Archives, RnD, HQ };
                servers.AddRange(RemoteServers);
                return servers;
            }
        }

        /// <summary>
        /// Index 0 is the top card. The count is clamped to the deck size, so asking for 5 cards
        /// from a 3-card deck returns 3. The result is a new list.
        /// </summary>
        public List<CardInstance> RnDTop(int cardsFromTop)
        {
            return RnD.Deck.GetRange(0, Math.Min(cardsFromTop, RnD.Deck.Count));
        }

        public List<CardInstance> StackTop(int cardsFromTop)
        {
            return Stack.GetRange(0, Math.Min(cardsFromTop, Stack.Count));
        }

        /// <summary>
        /// Returns false when the timing engine reports no broken-subroutine list. An empty list
        /// counts as all broken, because All is true for an empty sequence.
        /// </summary>
        public bool AllSubroutinesBroken()
        {
            var brokenSubroutines = TimingEngine.GetBrokenSubroutines();

            if (brokenSubroutines == null)
            {
                return false;
            }

            return brokenSubroutines.All(b => b);
        }

        /// <summary>
        /// These properties hold no state of their own. Each one forwards to the TimingEngine on
        /// every read.
        /// </summary>
        public MatchState MatchState
        {
            get
            {
                return TimingEngine.GetMatchState();
            }
        }
        public MatchEndReason MatchEndReason
        {
            get
            {
                return TimingEngine.GetMatchEndReason();
            }
        }
        public EncounterState EncounterState
        {
            get
            {
                return TimingEngine.GetPlaceholderEncounterState();
            }
        }
        public RunState RunState
        {
            get
            {
                return TimingEngine.GetRunState();
            }
        }
        public TurnState TurnState
        {
            get
            {
                return TimingEngine.GetTurnState();
            }
        }
        public Server CurrentServer
        {
            get
            {
                return TimingEngine.GetRunServer();
            }
        }
        public CardInstance EncounteredIce
        {
            get
            {
                return TimingEngine.GetEncounteredIce();
            }
        }
        public CardInstance AccessedCard
        {
            get
            {
                return TimingEngine.GetAccessedCard();
            }
        }
        public IReadOnlyList<CardInstance> AccessedCards
        {
            get
            {
                return TimingEngine.GetAllAccessedCards();
            }
        }

        /// <summary>
        /// Sums final agenda points, so modified point values count rather than printed ones.
        /// </summary>
        public int RunnerScore
        {
            get
            {
                int current = 0;
                foreach (CardInstance ci in RunnerScorePile)
                {
                    current += ci.GetFinalAgendaPoints();
                }
                return current;
            }
        }

        public int CorpScore
        {
            get
            {
                int current = 0;
                foreach (CardInstance ci in CorpScorePile)
                {
                    current += ci.GetFinalAgendaPoints();
                }
                return current;
            }
        }

        /// <summary>
        /// The higher of the two scores; for example, Runner 3 and Corp 5 give 5.
        /// </summary>
        public int GetThreatLevel()
        {
            return Math.Max(RunnerScore, CorpScore);
        }

        public PlayerSide GetActivePlayer()
        {
            return TimingEngine.GetActivePlayer();
        }

        public PlayerSide GetInactivePlayer()
        {
            var active = TimingEngine.GetActivePlayer();
            return active.GetOpponent();
        }

        /// <summary>
        /// For the Runner this returns the live Stack list, so changes to the result change the
        /// Stack. Both concatenates the two piles, Corp first, into a new list. None gives an empty
        /// list, and any other value throws.
        /// </summary>
        public List<CardInstance> GetDrawPile(PlayerSide player)
        {
            switch (player)
            {
                case PlayerSide.Corporation:
                    return RnD.GetCardsInServer();
                case PlayerSide.Runner:
                    return Stack;
                case PlayerSide.Both:
                    var corp = GetDrawPile(PlayerSide.Corporation);
                    var runner = GetDrawPile(PlayerSide.Runner);
                    return corp.Concat(runner).ToList();
                case PlayerSide.None:
                    return new List<CardInstance>();
            }

            throw new Exception("Dunno how to get the draw pile of " + player.ToString());
        }

        public CardInstance GetApproachedIce()
        {
            return TimingEngine.GetApproachedIce();
        }
        public CardInstance GetEncounteredIce()
        {
            return TimingEngine.GetEncounteredIce();
        }

        /// <summary>
        /// Linear search over Servers, which is rebuilt on every call. Returns null if no server
        /// has the id.
        /// </summary>
        public Server GetServerByID(int id)
        {
            foreach (Server server in Servers)
            {
                if (server.InstanceID == id)
                {
                    return server;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks ice in every server first. Only then does it check root cards and the cards
        /// hosted directly on a root card. Returns null if the card is in none of these places.
        /// </summary>
        public Server GetServerByCardInstance(CardInstance card)
        {
            foreach (Server serv in Servers)
            {
                if (serv.Ice.Contains(card))
                {
                    return serv;
                }
            }

            foreach (Server serv in Servers)
            {
                foreach (CardInstance root in serv.Root)
                {
                    if (root == card || root.HostChildren.Contains(card))
                    {
                        return serv;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Position of the card in its server's Ice list, or -1 if it is not ice in any server.
        /// </summary>
        public int GetIceIndex(CardInstance card)
        {
            foreach (Server serv in Servers)
            {
                if (serv.Ice.Contains(card))
                {
                    return serv.Ice.FindIndex(a => a == card);
                }
            }

            return -1;
        }

        /// <summary>
        /// Collects, server by server, the ice, the root cards and the cards hosted directly on
        /// root cards. Cards hosted on those hosted cards, or on ice, are not included.
        /// </summary>
        public List<CardInstance> GetInstalledCorpCards()
        {
            List<CardInstance> lsCards = new List<CardInstance>();
            foreach (Server server in Servers)
            {
                lsCards.AddRange(server.Ice);
                foreach (CardInstance root in server.Root)
                {
                    lsCards.Add(root);
                    foreach (CardInstance child in root.HostChildren)
                    {
                        lsCards.Add(child);
                    }
                }
            }
            return lsCards;
        }

        /// <summary>
        /// Returns a copy of Rig, so callers can change the result without touching the rig.
        /// </summary>
        public List<CardInstance> GetInstalledRunnerCards()
        {
            var cards = new List<CardInstance>();

            cards.AddRange(Rig);

            return cards;
        }

        /// <summary>
        /// Picks from Grip itself, without the extra cards of the play/install view, using the
        /// shared RNG that the RNG field requires.
        /// </summary>
        public List<CardInstance> GetRandomCardsFromGripUnmodified(int num)
        {
            return Grip.RandomUniqueList(num, RNG);
        }

        public List<CardInstance> GetInstalledCards()
        {
            var cards = new List<CardInstance>();
            cards.AddRange(GetInstalledCorpCards());
            cards.AddRange(Rig);
            return cards;
        }

        /// <summary>
        /// Only installed Corp cards, from GetInstalledCorpCards, whose final rules allow
        /// advancing.
        /// </summary>
        public List<CardInstance> GetAdvanceableCards()
        {
            return GetInstalledCorpCards().FindAll(ci => ci.GetFinalCanBeAdvanced());
        }

        public List<CardInstance> InstalledIcebreakers()
        {
            return Rig.FindAll(ci => ci.GetFinalSubtypes().Contains(Subtype.Icebreaker));
        }

        public Costs GetShakeTagCosts()
        {
            return Costs.SHAKE_TAG;
        }

        /// <summary>
        /// Sums every source that GetLegalCreditSources offers for this spending. For example, a
        /// pool of 4, 1 bad-publicity credit and a card holding 2 give 7.
        /// </summary>
        public int GetTotalCreditsForExpenditure(PlayerSide side, SpendingType type, CardInstance target = null, Ability ability = null)
        {
            var sources = GetLegalCreditSources(side, type, target, ability);

            int total = 0;
            for (var i = 0; i < sources.Count; i++)
            {
                total += sources[i].Amount;
            }
            return total;
        }

        /// <summary>
        /// Builds the list of places credits can come from: the player's pool, the Runner's
        /// bad-publicity credits, and cards holding credits. An ability with a
        /// CreditSourceRestrictionFunc excludes both pool sources and keeps only the cards the
        /// function accepts.
        /// </summary>
        public List<Protocol.CreditSource> GetLegalCreditSources(PlayerSide side, SpendingType type, CardInstance target = null, Ability ability = null)
        {
            var sources = new List<Protocol.CreditSource>();

            var shouldAddBasePool = true;
            if (ability != null && ability.CreditSourceRestrictionFunc != null)
            {
                shouldAddBasePool = false;
            }
            // A Runner pool blocked by a BlockCreditPoolState still pays for Play spending. For
            // any other spending type, the pool and the bad-publicity credits are both left out.
            if (shouldAddBasePool == true && side == PlayerSide.Runner && type != SpendingType.Play && IsRunnerCreditPoolBlocked())
            {
                shouldAddBasePool = false;
            }

            if (shouldAddBasePool)
            {
                var basePoolAmt = GetBaseCreditPoolForPlayer(side);
                // For the Runner, the pool source uses RunnerCredits alone, unlike
                // GetBaseCreditPoolForPlayer, because bad-publicity credits are added as their own
                // source just below. CardId -1 marks a source that is not a card.
                if (side == PlayerSide.Runner)
                {
                    basePoolAmt = RunnerCredits;
                }
                sources.Add(new Protocol.CreditSource()
                {
                    Amount = basePoolAmt,
                    CardId = -1,
                    Type = Protocol.CreditSourceType.Pool
                });
                if (side == PlayerSide.Runner && RunnerBadPublicityCredits > 0)
                {
                    sources.Add(new Protocol.CreditSource()
                    {
                        Amount = RunnerBadPublicityCredits,
                        CardId = -1,
                        Type = Protocol.CreditSourceType.BadPublicity
                    });
                }
            }

            // An active card on the spending side, with rules and with credits left, adds its
            // whole credit amount if CanPayForExpenditure accepts this spending, target and
            // ability.
            foreach (CardInstance card in ActiveCardInstances)
            {
                if (card.Info.Side == side && card.CardRules != null)
                {
                    var restrictionCheck = true;
                    if (ability != null && ability.CreditSourceRestrictionFunc != null)
                    {
                        if (!ability.CreditSourceRestrictionFunc(card))
                        {
                            restrictionCheck = false;
                        }
                    }
                    if (card.Credits > 0 && card.CanPayForExpenditure(type, target, ability) && restrictionCheck == true)
                    {
                        sources.Add(new Protocol.CreditSource()
                        {
                            Amount = card.Credits,
                            CardId = card.InstanceID,
                            Type = Protocol.CreditSourceType.Card
                        });
                    }
                }
            }

            return sources;
        }

        /// <summary>
        /// Reads the raw StateEffects of active cards rather than the filtered GetStateEffects
        /// list.
        /// </summary>
        public bool IsRunnerCreditPoolBlocked()
        {
            return ActiveCardInstances.Any(ci => ci.StateEffects.Any(se => se is BlockCreditPoolState blocked && blocked.Player == PlayerSide.Runner));
        }

        public void MarkStateEffectDirty()
        {
            mStateEffectsDirty = true;
        }

        /// <summary>
        /// Rebuilds the cached list only when it is marked dirty. The rebuild has two steps. First
        /// it works out which cards have lost all their abilities. Then it gathers the state
        /// effects of every card, not only active ones, and appends the global effects at the end.
        /// </summary>
        public List<StateEffect> GetStateEffects()
        {
            if (mStateEffectsDirty)
            {
                mStateEffectsDirty = false;

                var loseAbilityStates = new List<LoseAllAbilitiesState>();
                foreach (var ci in ActiveCardInstances)
                {
                    foreach (var se in ci.StateEffects)
                    {
                        if (se is LoseAllAbilitiesState)
                        {
                            loseAbilityStates.Add((LoseAllAbilitiesState)se);
                        }
                    }
                }
                foreach (var se in GlobalStateEffects)
                {
                    if (se is LoseAllAbilitiesState)
                    {
                        loseAbilityStates.Add((LoseAllAbilitiesState)se);
                    }
                }

                // Lose-all-abilities effects owned by more deeply hosted cards are processed
                // first. A hosted card can therefore strip its host's abilities before the host's
                // own effect is considered, and the host's effect is then skipped.
                List<LoseAllAbilitiesState> orderedList = loseAbilityStates.OrderByDescending(laas => GetHostDepth(laas.Owner)).ToList();

                var loseAbilitiesList = new HashSet<int>();
                foreach (var loser in orderedList)
                {
                    // An effect whose owner has already lost its abilities is skipped. Global
                    // effects have a null owner and always apply. Each card is marked at most
                    // once.
                    if (loser.Owner == null || loseAbilitiesList.Contains(loser.Owner.InstanceID) == false)
                    {
                        for (int i = 0; i < AllCardInstances.Count; i++)   // avoid closure invocation
                        {
                            CardInstance cicard = AllCardInstances[i];
                            if (loseAbilitiesList.Contains(cicard.InstanceID) == false)
                            {
                                if (loser.LosesAllAbilities(cicard))
                                {
                                    loseAbilitiesList.Add(cicard.InstanceID);
                                }
                            }
                        }
                    }
                }


                // A card effect backed by a static ability is kept only if three conditions hold:
                // its OnlyActiveIfFunc is absent or returns true, the card is active or the
                // ability is AlwaysActive, and the card has not lost its abilities. Effects
                // without a static source are always kept.
                mCachedStateEffects = new List<StateEffect>();
                for (int i = 0; i < AllCardInstances.Count; i++)  // avoid closure invocation
                {
                    CardInstance card = AllCardInstances[i];
                    bool loseAbilities = loseAbilitiesList.Contains(card.InstanceID);
                    for (int j = 0; j < card.StateEffects.Count; j++)  // avoid closure invocation
                    {
                        StateEffect state = card.StateEffects[j];
                        bool shouldAdd = true;

                        var staticAbility = state.StaticAbilitySource;
                        if (staticAbility != null)
                        {
                            bool onlyIfTrue = staticAbility.OnlyActiveIfFunc != null && staticAbility.OnlyActiveIfFunc(card) == false;
                            bool cardActive = card.IsActive || staticAbility.AlwaysActive;

                            shouldAdd = !onlyIfTrue && cardActive && loseAbilities == false;
                        }
                        if (shouldAdd)
                        {
                            mCachedStateEffects.Add(state);
                        }
                    }
                }
                for (int i = 0; i < GlobalStateEffects.Count; i++)  // avoid closure invocation
                {
                    mCachedStateEffects.Add(GlobalStateEffects[i]);
                }
            }

            // Returns the cached list itself, so callers must not modify it. A list obtained
            // earlier is not updated by later rebuilds, because each rebuild creates a new list.
            return mCachedStateEffects;
        }

        /// <summary>
        /// Called with Runner, it turns NextCorpTurn effects into Turn-scoped ones; called with
        /// Corporation, it does the same for NextRunnerTurn effects. Card and global effects are
        /// treated alike. Only scopes change, so the cache is not marked dirty.
        /// </summary>
        public void UpdateNextTurnScopedStates(PlayerSide side)
        {
            foreach (CardInstance ci in AllCardInstances)
            {
                foreach (StateEffect se in ci.StateEffects)
                {
                    if ((se.Scope == RulesScope.NextCorpTurn && side == PlayerSide.Runner) ||
                        (se.Scope == RulesScope.NextRunnerTurn && side == PlayerSide.Corporation))
                    {
                        se.Scope = RulesScope.Turn;
                    }
                }
            }

            foreach (StateEffect se in GlobalStateEffects)
            {
                if ((se.Scope == RulesScope.NextCorpTurn && side == PlayerSide.Runner) ||
                    (se.Scope == RulesScope.NextRunnerTurn && side == PlayerSide.Corporation))
                {
                    se.Scope = RulesScope.Turn;
                }
            }
        }

        /// <summary>
        /// Removes card and global state effects that have this scope, unless some current effect
        /// prevents their removal. It also drops granted subroutines and scoped local data for the
        /// scope.
        /// </summary>
        public void RemoveScopedStates(RulesScope scope)
        {
            var allStates = GetStateEffects();

            foreach (CardInstance ci in AllCardInstances)
            {
                // Iterates backwards, so RemoveAt never shifts an unvisited element into an index
                // already passed.
                for (int i = ci.StateEffects.Count - 1; i >= 0; i--)
                {
                    if (ci.StateEffects[i].Scope == scope)
                    {
                        // allStates is the list built before any removal in this call, because
                        // MarkStateEffectDirty only sets the flag. An effect removed earlier in
                        // the loop can therefore still prevent the removal of a later one.
                        bool scopePrevented = allStates.Any(s => s.PreventsScopeRemoval(scope, ci.StateEffects[i]));
                        if (!scopePrevented)
                        {
                            ci.StateEffects.RemoveAt(i);
                            MarkStateEffectDirty();
                        }
                    }
                }
                // Granted subroutines and scoped local data expire with the scope without any
                // prevention check.
                for (int i = ci.PrependedSubroutines.Count - 1; i >= 0; i--)
                {
                    if (ci.PrependedSubroutines[i].GrantedAbilityDuration == scope)
                    {
                        ci.PrependedSubroutines.RemoveAt(i);
                    }
                }
                for (int i = ci.AddedSubroutines.Count - 1; i >= 0; i--)
                {
                    if (ci.AddedSubroutines[i].GrantedAbilityDuration == scope)
                    {
                        ci.AddedSubroutines.RemoveAt(i);
                    }
                }
                ci.RemoveScopedLocalData(scope);
            }

            for (int i = GlobalStateEffects.Count - 1; i >= 0; i--)
            {
                if (GlobalStateEffects[i].Scope == scope)
                {
                    bool scopePrevented = allStates.Any(s => s.PreventsScopeRemoval(scope, GlobalStateEffects[i]));
                    if (!scopePrevented)
                    {
                        GlobalStateEffects.RemoveAt(i);
                        MarkStateEffectDirty();
                    }
                }
            }
        }

        /// <summary>
        /// Removes card state effects whose scope IsScopeActive reports as no longer running; None
        /// and Intrinsic effects are never removed. Prevention is checked against the list taken at
        /// the start. The cache is marked dirty once, and only if something was removed.
        /// </summary>
        public void CleanupExpiredExtendedStates()
        {
            List<StateEffect> allStates = GetStateEffects();
            var removed = false;

            foreach (var card in AllCardInstances)
            {
                for (int i = card.StateEffects.Count - 1; i >= 0; i--)
                {
                    StateEffect effect = card.StateEffects[i];
                    if (effect.Scope != RulesScope.None && effect.Scope != RulesScope.Intrinsic && !IsScopeActive(effect.Scope))
                    {
                        bool scopePrevented = allStates.Any(s => s.PreventsScopeRemoval(effect.Scope, effect));
                        if (!scopePrevented)
                        {
                            card.StateEffects.RemoveAt(i);
                            removed = true;
                        }
                    }
                }
            }

            if (removed) MarkStateEffectDirty();
        }

        /// <summary>
        /// Scopes not listed here, such as the next-turn scopes, count as active, so
        /// CleanupExpiredExtendedStates leaves them alone.
        /// </summary>
        public bool IsScopeActive(RulesScope scope)
        {
            switch (scope)
            {
                case RulesScope.Encounter: return TimingEngine.GetEncounteredIce() != null;
                case RulesScope.Run: return TimingEngine.GetRunState() != RunState.None;
                case RulesScope.Breach: return TimingEngine.DEBUG_GetStateStack().Any(s => s is Breach);
                case RulesScope.Turn: return TimingEngine.GetCurrentTurn() != null;
                case RulesScope.None: return true;
                case RulesScope.Intrinsic: return true;
                default: return true;
            }
        }

        public void RemoveScopedTriggers(RulesScope scope)
        {
            for (var i = DelayedTriggers.Count - 1; i >= 0; i--)
            {
                if (DelayedTriggers[i].DelayedTriggerDuration == scope)
                {
                    DelayedTriggers.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The previous LastTurnHistory is dropped, and a new TurnHistory starts fresh.
        /// </summary>
        public void MoveRecordsToLastTurn()
        {
            LastTurnHistory = TurnHistory;
            TurnHistory = new History(this);
        }


        /// <summary>
        /// Base 7, lowered to 6 for one specific identity pairing, then adjusted by every state
        /// effect's modifier for the side. RunnerId is dereferenced, so it must be set. CorpId is
        /// read only when the Runner identity matches.
        /// </summary>
        public int GetWinningTotal(PlayerSide side)
        {
            int winningTotal = 7;
            if (RunnerId.CardRules is Cards.SystemGateway.TheCatalystConventionBreaker && CorpId.CardRules is Cards.SystemGateway.TheSyndicateProfitoverPrinciple)
            {
                winningTotal = 6;
            }

            foreach (StateEffect effect in GetStateEffects())
            {
                winningTotal += effect.GetWinningTotalModifier(side);
            }
            return winningTotal;
        }

        /// <summary>
        /// Base 5 plus each state effect's starting-hand modifier for the side.
        /// </summary>
        public int GetStartingHandSize(PlayerSide side)
        {
            int handSize = 5;
            foreach (StateEffect effect in GetStateEffects())
            {
                handSize += effect.GetStartingHandSizeModifier(side);
            }
            return handSize;
        }


        /// <summary>
        /// Base 5 plus state modifiers, minus CoreDamage for the Runner only. For example, one +1
        /// effect and 2 core damage give 5 + 1 - 2 = 4.
        /// </summary>
        public int GetMaxHandSize(PlayerSide side)
        {
            int maxHand = 5;
            foreach (StateEffect effect in GetStateEffects())
            {
                maxHand += effect.GetMaxHandSizeModifier(side);
            }

            if (side == PlayerSide.Runner)
            {
                maxHand -= CoreDamage;
            }
            return maxHand;
        }

        /// <summary>
        /// The Runner's pool includes bad-publicity credits. Any side other than Corporation or
        /// Runner gets 0.
        /// </summary>
        public int GetBaseCreditPoolForPlayer(PlayerSide side)
        {
            int credits = 0;
            switch (side)
            {
                case PlayerSide.Corporation:
                    credits = CorpCredits;
                    break;
                case PlayerSide.Runner:
                    credits = RunnerCredits + RunnerBadPublicityCredits;
                    break;
            }
            return credits;
        }

        /// <summary>
        /// Any side other than Corporation or Runner gets 0.
        /// </summary>
        public int GetRemainingClicks(PlayerSide side)
        {
            int clicks = 0;
            switch (side)
            {
                case PlayerSide.Corporation:
                    clicks = GetFinalClickCount(side) - CorpClicksSpent - CorpClicksLost;
                    break;
                case PlayerSide.Runner:
                    clicks = GetFinalClickCount(side) - RunnerClicksSpent - RunnerClicksLost;
                    break;
            }
            return clicks;
        }

        /// <summary>
        /// Starts from the side's click pool, 0 for other sides, and adds every state effect's
        /// click modifier.
        /// </summary>
        public int GetFinalClickCount(PlayerSide side)
        {
            int finalClicks = 0;
            switch (side)
            {
                case PlayerSide.Corporation:
                    finalClicks = CorpClickPool;
                    break;
                case PlayerSide.Runner:
                    finalClicks = RunnerClickPool;
                    break;
            }

            List<StateEffect> states = GetStateEffects();
            for (int i = 0; i < states.Count; i++)
            {
                StateEffect effect = states[i];
                finalClicks += effect.GetClickModifier(side);
            }

            return finalClicks;
        }

        /// <summary>
        /// Adds every state effect's GetVirusCountersConsideredHosted, which takes no card, to the
        /// card's own virus counters.
        /// </summary>
        public int GetHostedVirusCounters(CardInstance card)
        {
            int count = card.VirusCounters;
            foreach (StateEffect effect in GetStateEffects())
            {
                count += effect.GetVirusCountersConsideredHosted();
            }
            return count;
        }

        public int GetHostedAgendaCounters(CardInstance card)
        {
            return card.AgendaCounters;
        }

        public int GetHostedPowerCounters(CardInstance card)
        {
            return card.PowerCounters;
        }

        public int GetHostedAdvancementTokens(CardInstance card)
        {
            return card.AdvancementTokens;
        }

        /// <summary>
        /// Base 4 plus every memory modifier, including negative ones and subtype-restricted ones.
        /// GetMemoryPools, by contrast, counts only positive modifiers.
        /// </summary>
        public int GetTotalMemory()
        {
            int memory = 4;
            foreach (StateEffect effect in GetStateEffects())
            {
                memory += effect.GetMemoryModifier();
            }
            return memory;
        }

        /// <summary>
        /// Only Rig cards whose CountMemoryCost is true count, at their final memory cost.
        /// </summary>
        public int GetTotalMemoryUsed()
        {
            int memory = 0;
            foreach (CardInstance card in Rig)
            {
                if (card.CountMemoryCost())
                {
                    memory += card.GetFinalMemoryCost();
                }
            }
            return memory;
        }

        public int GetTotalFreeMemory()
        {
            return GetTotalMemory() - GetTotalMemoryUsed();
        }

        /// <summary>
        /// The identity's base link, when an identity is set, plus each state effect's link
        /// modifier.
        /// </summary>
        public int GetTotalBaseLink()
        {
            int link = 0;
            if (RunnerId != null)
            {
                link += RunnerId.Info.BaseLink;
            }

            foreach (StateEffect effect in GetStateEffects())
            {
                link += effect.GetBaseLinkModifier();
            }

            return link;
        }

        /// <summary>
        /// The first state effect in GetStateEffects order that names a player decides. With no
        /// such effect, the Runner chooses.
        /// </summary>
        public PlayerSide GetPlayerThatCanChooseAccess()
        {
            foreach (StateEffect effect in GetStateEffects())
            {
                if (effect.GetPlayerToChooseOverride() != PlayerSide.None)
                {
                    return effect.GetPlayerToChooseOverride();
                }
            }

            return PlayerSide.Runner;
        }

        /// <summary>
        /// One access plus state modifiers, clamped to the cards available. For example, a +2
        /// modifier on an HQ of 2 cards gives Clamp(3, 0, 2) = 2. Servers other than HQ and R&amp;D
        /// give 0.
        /// </summary>
        public int CalculateHQorRnDNonRootAccessLimit(Server breachedServer)
        {
            int accessModifier = 0;
            foreach (StateEffect effect in GetStateEffects())
            {
                accessModifier += effect.GetAccessModifier(breachedServer);
            }
            if (breachedServer is HQ)
            {
                return Math.Clamp(accessModifier + 1, 0, HQ.Hand.Count);
            }
            else if (breachedServer is RnD)
            {
                return Math.Clamp(accessModifier + 1, 0, RnD.Deck.Count);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Concatenates the restriction lists of all state effects, skipping effects that return
        /// null.
        /// </summary>
        public List<AccessRestriction> GetAccessRestrictions()
        {
            var ret = new List<AccessRestriction>();
            foreach (StateEffect effect in GetStateEffects())
            {
                List<AccessRestriction> restrictions = effect.GetAccessRestrictons();
                if (restrictions != null)
                {
                    foreach (AccessRestriction r in restrictions)
                    {
                        ret.Add(r);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The lowest non-null maximum wins, and null means no effect imposes one. For example,
        /// maxima of 3 and 2 give 2.
        /// </summary>
        public int? GetAccessibleCardMaximum()
        {
            int? forcedMax = null;
            foreach (StateEffect effect in GetStateEffects())
            {
                if (effect.GetTotalAccessMaximum() != null)
                    {
                    if (forcedMax == null || effect.GetTotalAccessMaximum().Value < forcedMax.Value)
                        {
                        forcedMax = effect.GetTotalAccessMaximum();
                    }
                }
            }
            return forcedMax;
        }

        /// <summary>
        /// Min over nullable ints ignores nulls and yields null if every value is null or there are
        /// none. For example, null, 2 and 1 give 1.
        /// </summary>
        public int? GetDrawLimitThisTurn(PlayerSide player)
        {
            return GetStateEffects().Select(effect => effect.GetDrawLimitThisTurn(player)).Min();
        }

        public int GetTotalBadPublicity()
        {
            int bad = BadPublicity;
            foreach (StateEffect effect in GetStateEffects())
            {
                bad += effect.GetBadPublicityModifier();
            }
            return bad;
        }

        /// <summary>
        /// A state effect can make the Runner count as tagged even with zero tags.
        /// </summary>
        public bool IsRunnerTagged()
        {
            foreach (StateEffect effect in GetStateEffects())
            {
                if (effect.IsRunnerTagged())
                {
                    return true;
                }
            }
            return 0 < Tags;
        }

        /// <summary>
        /// Any single effect can forbid the run. The result is true only when no effect objects.
        /// CanJackOut and CanRunBeDeclaredSuccessful below follow the same pattern.
        /// </summary>
        public bool CanRun(Server target)
        {
            foreach (StateEffect effect in GetStateEffects())
            {
                if (!effect.CanRun(target))
                {
                    return false;
                }
            }
            return true;
        }

        public bool CanJackOut()
        {
            foreach (StateEffect effect in GetStateEffects())
            {
                if (!effect.CanJackOut())
                {
                    return false;
                }
            }
            return true;
        }

        public bool CanRunBeDeclaredSuccessful(Run run)
        {
            foreach (StateEffect effect in GetStateEffects())
            {
                if (!effect.CanRunBeDeclaredSuccessful(run))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Linear scan of AllCardInstances. Returns null when no card has the id.
        /// </summary>
        public CardInstance GetInstanceFromId(int id)
        {
            foreach (CardInstance ci in AllCardInstances)
            {
                if (ci.InstanceID == id)
                {
                    return ci;
                }
            }

            return null;
        }
        /// <summary>
        /// An id with no card gives a null entry, so positions stay aligned with idList.
        /// </summary>
        public List<CardInstance> GetInstanceListFromIds(IEnumerable<int> idList)
        {
            return idList.Select(id => GetInstanceFromId(id)).ToList();
        }

        /// <summary>
        /// First removes the child from the HostChildren of every card, which clears any earlier
        /// host. It then attaches the child to the parent. If no card has parentId, the child
        /// becomes unhosted with a null HostParent. childId must name an existing card, because
        /// both branches dereference it.
        /// </summary>
        public void HostCard(int parentId, int childId)
        {
            foreach (CardInstance parent in AllCardInstances)
            {
                for (int i = parent.HostChildren.Count - 1; i >= 0; i--)
                {
                    if (parent.HostChildren[i].InstanceID == childId)
                    {
                        parent.HostChildren.RemoveAt(i);
                    }
                }
            }

            var parentInstance = GetInstanceFromId(parentId);
            var childInstance = GetInstanceFromId(childId);

            if (parentInstance != null)
            {
                parentInstance.HostChildren.Add(childInstance);
                childInstance.HostParent = parentInstance;
            }
            else
            {
                childInstance.HostParent = null;
            }
        }

        /// <summary>
        /// The count &gt; 0 test matters when the limit is negative. For example, a maximum of -1
        /// with an empty hand is not over the limit, while one card is. Other sides are never over.
        /// </summary>
        public bool IsOverHandLimit(PlayerSide side)
        {
            switch (side)
            {
                case PlayerSide.Runner:
                    return Grip.Count > GetMaxHandSize(side) && Grip.Count > 0;
                case PlayerSide.Corporation:
                    return HQ.Hand.Count > GetMaxHandSize(side) && HQ.Hand.Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Temporarily adds the program to the host's children so CountMemoryCost sees the hosted
        /// situation, then removes it. The program's HostParent is not changed.
        /// </summary>
        public bool WillProgramMUCountIfHosted(CardInstance program, CardInstance host)
        {
            host.HostChildren.Add(program);
            var ret = program.CountMemoryCost();
            host.HostChildren.Remove(program);
            return ret;
        }

        /// <summary>
        /// General memory plus every subtype pool that matches one of the program's final subtypes.
        /// </summary>
        public int GetAvailableMemoryForProgram(CardInstance program)
        {
            var memoryPools = GetMemoryPools();
            int availableMemory = memoryPools[Subtype.None];
            foreach (Subtype st in program.GetFinalSubtypes())
            {
                if (memoryPools.TryGetValue(st, out var pool))
                {
                    availableMemory += pool;
                }
            }
            return availableMemory;
        }

        /// <summary>
        /// The general pool, keyed by Subtype.None, starts at 4. Each positive memory modifier adds
        /// to its subtype's pool. Each counted program in the rig then draws from matching subtype
        /// pools, in subtype order, before the general pool. For example, a program of subtype X
        /// costing 2 against an X pool of 1 leaves X at 0 and the general pool at 3.
        /// </summary>
        private Dictionary<Subtype, int> GetMemoryPools()
        {
            var memoryPools = new Dictionary<Subtype, int>()
            {
                {Subtype.None, 4}
            };
            foreach (StateEffect effect in GetStateEffects())
            {
                if (effect.GetMemoryModifier() > 0)
                {
                    if (memoryPools.ContainsKey(effect.GetMemoryModifierSubtype()) == false)
                    {
                        memoryPools[effect.GetMemoryModifierSubtype()] = 0;
                    }
                    memoryPools[effect.GetMemoryModifierSubtype()] += effect.GetMemoryModifier();
                }
            }

            foreach (CardInstance ci in Rig)
            {
                if (ci.IsProgram && ci.CountMemoryCost())
                {
                    var remainingCost = ci.GetFinalMemoryCost();
                    foreach (Subtype st in ci.GetFinalSubtypes())
                    {
                        if (memoryPools.TryGetValue(st, out var pool))
                        {
                            var toUse = Math.Min(pool, remainingCost);
                            memoryPools[st] -= toUse;
                            remainingCost -= toUse;
                        }
                    }
                    // Whatever the subtype pools could not cover comes out of the general pool,
                    // which can go negative.
                    memoryPools[Subtype.None] -= remainingCost;
                }
            }
            return memoryPools;
        }


        /// <summary>
        /// Predicts whether installing card, optionally onto host and after trashing
        /// programsToTrash, would exceed memory. Positive general modifiers add to the base 4,
        /// while subtype modifiers form separate pools. Counted rig programs are collected, except
        /// those in programsToTrash, along with the new card if it counts.
        /// </summary>
        public bool IsOverMULimit(CardInstance card, List<CardInstance> programsToTrash, CardInstance host)
        {
            int availableMemory = 4;
            var installedPrograms = new List<CardInstance>();
            var memoryPools = new Dictionary<Subtype, int>();
            foreach (StateEffect effect in GetStateEffects())
            {
                if (effect.GetMemoryModifier() > 0)
                {
                    if (effect.GetMemoryModifierSubtype() == Subtype.None)
                    {
                        availableMemory += effect.GetMemoryModifier();
                    }
                    else
                    {
                        if (memoryPools.ContainsKey(effect.GetMemoryModifierSubtype()) == false)
                        {
                            memoryPools[effect.GetMemoryModifierSubtype()] = 0;
                        }
                        memoryPools[effect.GetMemoryModifierSubtype()] += effect.GetMemoryModifier();
                    }
                }
            }

            foreach (CardInstance ci in Rig)
            {
                if (ci.IsProgram)
                {
                    if (ci.CountMemoryCost())
                    {
                        if (programsToTrash == null || programsToTrash.Contains(ci) == false)
                        {
                            installedPrograms.Add(ci);
                        }
                    }
                }
            }

            // The card is hosted only while CountMemoryCost is evaluated, so the memory rules see
            // the host it would have.
            if (host != null)
            {
                host.HostChildren.Add(card);
            }

            if (card.CountMemoryCost())
            {
                installedPrograms.Add(card);
            }

            if (host != null)
            {
                host.HostChildren.Remove(card);
            }


            // Each pool is charged the full cost of every program with its subtype, and those
            // programs are not charged again. A pool's shortfall comes out of general memory. For
            // example, pool X of 1 and an X program costing 2 leave the pool at -1, and general
            // memory falls from 4 to 3.
            foreach (var kvp in memoryPools)
            {
                foreach (var program in installedPrograms.FindAll(a => a.GetFinalSubtypes().Contains(kvp.Key)))
                {
                    memoryPools[kvp.Key] -= program.GetFinalMemoryCost();
                    installedPrograms.Remove(program);
                }
                if (memoryPools[kvp.Key] < 0)
                {
                    availableMemory += memoryPools[kvp.Key];
                }
            }

            foreach (CardInstance ci in installedPrograms)
            {
                availableMemory -= ci.GetFinalMemoryCost();
            }

            return availableMemory < 0;
        }

        /// <summary>
        /// True if any one of the cost options can be paid.
        /// </summary>
        public bool CanPayCosts(CardInstance cardWithCost, IEnumerable<Costs> costOptions, SpendingType type, PlayerSide side, Ability abilityWithCost = null, AbilityInvocationData abilityInvocationData = null)
        {
            return costOptions.Any((cost) =>
            {
                return CanPayCosts(cardWithCost, cost, type, side, abilityWithCost, abilityInvocationData);
            });
        }

        /// <summary>
        /// Tries the cost itself, then each entry in its Alternatives recursively. Past depth 5,
        /// the answer is false, which caps nesting and cycles.
        /// </summary>
        public bool CanPayCosts(CardInstance cardWithCost, Costs costs, SpendingType type, PlayerSide side, Ability abilityWithCost = null, AbilityInvocationData abilityInvocationData = null, int depth = 0)
        {
            if (depth > 5)
            {
                return false;
            }
            bool result = CanPaySpecificCost(cardWithCost, costs, type, side, abilityWithCost, abilityInvocationData);
            if (result)
            {
                return true;
            }
            return costs.Alternatives != null && costs.Alternatives.Any((alt) => CanPayCosts(cardWithCost, alt, type, side, abilityWithCost, abilityInvocationData, depth + 1));
        }

        /// <summary>
        /// Checks total available credits, remaining clicks, per-effect spending limits and
        /// counters on the card. After those checks pass, it tests each effect cost in order. Any
        /// failure returns false at once.
        /// </summary>
        private bool CanPaySpecificCost(CardInstance cardWithCost, Costs costs, SpendingType type, PlayerSide side, Ability abilityWithCost = null, AbilityInvocationData abilityInvocationData = null)
        {
            int amtOfCredits = GetTotalCreditsForExpenditure(side, type, cardWithCost, abilityWithCost);
            int clicks = GetRemainingClicks(side);

            if (amtOfCredits < costs.Credits)
            {
                return false;
            }
            if (clicks < costs.Clicks)
            {
                return false;
            }

            foreach (var state in GetStateEffects())
            {
                if (state.CanSpendAmountOfCredits(side, costs.Credits) == false)
                {
                    return false;
                }
            }

            if (cardWithCost != null)
            {
                if (GetHostedVirusCounters(cardWithCost) < costs.VirusCounters)
                {
                    return false;
                }
                if (GetHostedAgendaCounters(cardWithCost) < costs.AgendaCounters)
                {
                    return false;
                }
                if (GetHostedPowerCounters(cardWithCost) < costs.PowerCounters)
                {
                    return false;
                }
                if (GetHostedAdvancementTokens(cardWithCost) < costs.AdvancementTokens)
                {
                    return false;
                }
            }
            else
            {
                // A counter or token cost without a card to pay it from is treated as an error and
                // throws rather than returning false.
                if (costs.VirusCounters > 0)
                {
                    throw new Exception("VirusCounters cost requires a card");
                }
                if (costs.AgendaCounters > 0)
                {
                    throw new Exception("AgendaCounters cost requires a card");
                }
                if (costs.PowerCounters > 0)
                {
                    throw new Exception("PowerCounters cost requires a card");
                }
                if (costs.AdvancementTokens > 0)
                {
                    throw new Exception("AdvancementTokens cost requires a card");
                }
            }

            if (costs.EffectCosts != null)
            {
                // Cards chosen for one selection cost are reserved, so later selection costs
                // cannot count them again. For example, two costs each needing one card from the
                // same one-card pool make the second fail.
                var reservedCards = new HashSet<CardInstance>();
                foreach (var effect in costs.EffectCosts)
                {
                    var context = new Costs.EffectCostContext(mGameSession, cardWithCost, abilityWithCost, abilityInvocationData);
                    bool canBePaid = true;
                    if (effect.CanBePaidFunc != null)
                    {
                        canBePaid = effect.CanBePaidFunc(context);
                    }
                    else if (effect.SelectionFunc != null)
                    {
                        var selectedCards = effect.SelectionFunc(context);
                        canBePaid = selectedCards.Count(c => !reservedCards.Contains(c)) >= effect.Min;
                        if (canBePaid)
                        {
                            foreach (var card in selectedCards.Where(c => !reservedCards.Contains(c)).Take(effect.Min))
                            {
                                reservedCards.Add(card);
                            }
                        }
                    }

                    if (!canBePaid)
                    {
                        return false;
                    }
                    else if (effect.SelectionFunc == null)
                    {
                        var potentialEffects = effect.EffectsFunc(context, null);
                        // Some effects, such as trashing, shouldn't trigger responses because they're from a cost
                        foreach (var te in potentialEffects)
                        {
                            te.InitializePrediction(mGameSession, cardWithCost, null);

                            if (te is TrashEffect trash)
                            {
                                trash.mReason = TrashReason.Cost;
                            }
                        }

                        foreach (var ci in AllCardInstances)
                        {
                            foreach (var ability in ci.CardRules.GetTriggeredInterruptAbilities())
                            {
                                if (ability.IsOptionalTrigger == false && TimingEngine.IsAbilityActive(ci, ability))
                                {
                                    var invocationData = new AbilityInvocationData(this, TimingEngine)
                                    {
                                        SourceCard = ci,
                                        SourceAbility = ability,
                                    };

                                    bool relevant = ability.AbilityRelevanceFunc(invocationData, potentialEffects);
                                    bool conditions = ability.MeetsAbilityConditions(invocationData);
                                    if (relevant && conditions)
                                    {
                                        // Only the first instruction of the interrupt ability is
                                        // examined for preventing effects.
                                        var instruction = ability.Instructions[0];
                                        var responseEffects = instruction.EffectsFunc(invocationData);
                                        foreach (var responseEffect in responseEffects)
                                        {
                                            if (responseEffect is PreventTagsEffect)
                                            {
                                                if (potentialEffects.Any(e => e is TagsEffect))
                                                {
                                                    return false;
                                                }
                                            }
                                            if (responseEffect is PreventDamageEffect)
                                            {
                                                if (potentialEffects.Any(e => e is DamageEffect))
                                                {
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// An incoming agenda or asset needs a remote server. If the server already holds an agenda
        /// or asset, the swap is allowed exactly when the outgoing card is also one. A region gets
        /// the same treatment against an existing region. Otherwise the card must be
        /// Corp-installable and allowed by its own CanInstall.
        /// </summary>
        public bool CanCardBeSwappedIntoServer(CardInstance incomingCard, CardInstance outgoingCard, Server server)
        {
            if (server == null) return false;

            bool incomingIsAgendaOrAsset = incomingCard.Info.Type == CardType.Agenda || incomingCard.Info.Type == CardType.Asset;
            bool incomingIsRegionAsset = incomingCard.GetFinalSubtypes().Contains(Subtype.Region);

            bool outgoingIsAgendaOrAsset = outgoingCard.Info.Type == CardType.Agenda || outgoingCard.Info.Type == CardType.Asset;
            bool outgoingIsRegionAsset = outgoingCard.GetFinalSubtypes().Contains(Subtype.Region);

            bool serverIsRemote = server is RemoteServer;
            bool serverHasAgendaOrAsset = server.Root.Any(c => c.Info.Type == CardType.Agenda || c.Info.Type == CardType.Asset);
            bool serverHasRegion = server.Root.Any(c => c.GetFinalSubtypes().Contains(Subtype.Region));

            if (incomingIsAgendaOrAsset && !serverIsRemote) return false;

            if (incomingIsAgendaOrAsset && serverHasAgendaOrAsset)
            {
                return outgoingIsAgendaOrAsset;
            }
            else if (incomingIsRegionAsset && serverHasRegion)
            {
                return outgoingIsRegionAsset;
            }
            else if (!incomingCard.CorpInstallable) return false;

            if (!incomingCard.CardRules.CanInstall(server)) return false;

            return true;
        }

        /// <summary>
        /// Cards that require a host depend only on their own rule; other cards are valid if either
        /// side permits. In both cases, the host's CannotHostCard can veto the install.
        /// </summary>
        public bool IsValidHostedInstall(CardInstance hosted, CardInstance host)
        {
            if (hosted.CardRules.RequiresHost)
            {
                bool canBeInstalledToHost = hosted.CardRules.CanBeInstalledToHost(host);
                bool hostCannotHost = host.CardRules.CannotHostCard(hosted);

                return canBeInstalledToHost && !hostCannotHost;
            }
            else
            {
                bool canBeInstalledToHost = hosted.CardRules.CanBeInstalledToHost(host) || host.CardRules.CanHostCard(host, hosted);
                bool hostCannotHost = host.CardRules.CannotHostCard(hosted);

                return canBeInstalledToHost && !hostCannotHost;
            }
        }

        /// <summary>
        /// An inactive host never breaks the relationship. An active host keeps it unless its
        /// CannotHostCard refuses the hosted card.
        /// </summary>
        public bool IsValidHostRelationship(CardInstance hosted, CardInstance host)
        {
            bool hostCanHost = !host.CardRules.CannotHostCard(hosted);

            return !host.IsActive || hostCanHost;
        }

        public int RezzedNEXTIce()
        {
            return GetRezzedIce().FindAll(ice => ice.GetFinalSubtypes().Contains(Subtype.NEXT)).Count;
        }

        public List<CardInstance> InstalledPrograms()
        {
            return Rig.FindAll(ci => ci.IsProgram);
        }

        /// <summary>
        /// Ice from every server, in Servers order.
        /// </summary>
        public List<CardInstance> GetAllIce()
        {
            return Servers.SelectMany((serv) => serv.Ice).ToList();
        }

        public List<CardInstance> GetRezzedIce()
        {
            return GetAllIce().Where(ice => ice.CardState == CardState.Rezzed).ToList();
        }

        public List<CardInstance> GetUnrezzedIce()
        {
            return GetAllIce().Where(ice => ice.CardState == CardState.Unrezzed).ToList();
        }

        /// <summary>
        /// Gathers the card's own additional costs for the listed spending types, unless a state
        /// effect strips its abilities, then appends every state effect's modifier costs. Returns
        /// null, not an empty list, when nothing was gathered.
        /// </summary>
        public List<AdditionalCost> GetAdditionalCosts(CardInstance context, Server server, SpendingType type)
        {
            List<AdditionalCost> costs = null;
            var states = GetStateEffects();
            bool cardLosesAllAbilities = context != null && states.Any(se => se.LosesAllAbilities(context));

            switch (type)
            {
                case SpendingType.Play:
                case SpendingType.Install:
                case SpendingType.Rez:
                case SpendingType.Use:
                case SpendingType.Access:
                case SpendingType.Steal:
                case SpendingType.Score:
                    if (context != null && !cardLosesAllAbilities && context.CardRules.AdditionalCosts != null)
                    {
                        costs = new List<AdditionalCost>(context.CardRules.AdditionalCosts);
                    }
                    break;
                case SpendingType.TrashCorp:
                    break;
                case SpendingType.TrashRunner:
                    break;
            }

            for (int i = 0; i < states.Count; i++)
            {
                var state = states[i];
                if (state != null && state.GetAdditionalCostModifier(context, server) != null)
                {
                    if (costs == null)
                    {
                        costs = new List<AdditionalCost>();
                    }
                    costs.AddRange(state.GetAdditionalCostModifier(context, server));
                }
            }

            // Effects may return costs for other spending types, and only those whose type matches
            // survive.
            costs = costs?.FindAll(a => a.mType == type);

            return costs;
        }

        /// <summary>
        /// Builds the full cost of a player action. It starts with a main price chosen by spending
        /// type. It then adds a click for non-ability actions, applies the action's ignore flags
        /// and credit modifier, merges additional costs, and branches into every combination of the
        /// card's alternative costs. Option 0 is returned, and the rest become its Alternatives.
        /// </summary>
        public Costs GetActionCosts(AvailableAction action, SpendingType type, bool hackTreatAsRTA = false)
        {
            if (action.IgnoreAllCosts)
            {
                return Costs.NONE;
            }

            var mainCost = Costs.NONE;
            if (type == SpendingType.Rez)
            {
                mainCost.Credits = GetModifiedBaseCreditCostForCard(action.Card1);
            }
            else if (type == SpendingType.Play)
            {
                mainCost.Credits = GetModifiedBaseCreditCostForCard(action.Card1);
            }
            else if (type == SpendingType.Install && action.Card1 != null && action.Card1.IsIce)
            {
                // Ice costs one credit per ice already protecting the server. For example, a
                // server with 2 ice costs 2, and a null server or ice list costs 0.
                mainCost.Credits = action.Server?.Ice?.Count ?? 0;
            }
            else if (type == SpendingType.Install && action.Card1 != null && action.Card1.Info.Side == PlayerSide.Runner)
            {
                mainCost.Credits = GetModifiedBaseCreditCostForCard(action.Card1);
            }
            else if (type == SpendingType.Install)
            {
                mainCost = Costs.NONE;
            }
            else if (type == SpendingType.Advance)
            {
                mainCost.Credits = 1;
            }
            else if (type == SpendingType.Use)
            {
                // Uses the ability's modified activation cost, or no cost if the action has no
                // ability.
                mainCost = action.Ability != null ? GetModifiedCostForPaidAbilityAction(action) : Costs.NONE;
            }
            else if (type == SpendingType.TrashRunner)
            {
                mainCost.Credits = 2;
            }
            else if (type == SpendingType.RemoveTag)
            {
                mainCost.Credits = 2;
            }
            else if (type == SpendingType.TrashCorp)
            {
                // The card's trash cost, 0 if none, plus state modifiers, floored at 0.
                var trashBaseCost = action.Card1?.Info.TrashCost ?? 0;
                foreach (var state in GetStateEffects())
                {
                    trashBaseCost += state.GetTrashCostModifier(action.Card1);
                }
                mainCost.Credits = Math.Max(0, trashBaseCost);
            }
            else if (type == SpendingType.Score)
            {
                mainCost = Costs.NONE;
            }
            else if (type == SpendingType.Steal)
            {
                mainCost = Costs.NONE;
            }
            else if (type == SpendingType.Run)
            {
                mainCost = Costs.NONE;
            }

            // Actions that come from no ability source cost one click for these types, adjusted by
            // the card's click-cost modifiers and floored at 0.
            if (action.AbilityActivationSource == null && !hackTreatAsRTA)
            {
                if (type == SpendingType.Play ||
                    type == SpendingType.Install ||
                    type == SpendingType.Run ||
                    type == SpendingType.Advance ||
                    type == SpendingType.TrashRunner ||
                    type == SpendingType.RemoveTag)
                {
                    var clicks = 1;
                    if (action.Card1 != null)
                    {
                        clicks = GetModifiedClickCostForCard(clicks, action.Card1);
                    }
                    mainCost.Clicks = clicks;
                }
            }

            // Order matters here. Install costs are zeroed first, then the modifier is added, and
            // IgnoreCreditCosts zeroes the result after that. For example, a price of 3 with a -1
            // modifier gives 2, and a floor of 0 applies at the end.
            if (action.IgnoreInstallCosts && type == SpendingType.Install)
            {
                mainCost.Credits = 0;
            }

            mainCost.Credits += action.CreditCostModifier;

            if (action.IgnoreCreditCosts)
            {
                mainCost.Credits = 0;
            }
            mainCost.Credits = Math.Max(0, mainCost.Credits);

            // X-cost events and operations carry the card's XCostFunc so the X amount can be
            // chosen when paying.
            if (action.Card1 != null && action.Card1.Info.HasXCost && action.Type == PlayerActionType.PlayEventOrOp)
            {
                mainCost.XCredits = action.Card1.CardRules.XCostFunc;
            }


            var allCostOptions = new List<Costs>() { mainCost };
            // The order here matters; the main cost of the card's action will always be [0], while the main cost of the player's action will always be [1]. (This is necessary for supporting alternative costs; i.e., Labor Rights.)

            if (!action.IgnoreAdditionalCosts)
            {
                // Additional costs are merged into each option before alternatives branch, so
                // every option includes them.
                var additionalCosts = GetCombinedAdditionalCosts(action.Card1, action.Server, type);
                for (int i = 0; i < allCostOptions.Count; i++)
                {
                    allCostOptions[i] = Costs.Combine(allCostOptions[i], additionalCosts);
                }
            }


            var alternativeCostsList = new List<AlternativeCost>();
            if (action.Card1 != null)
            {
                alternativeCostsList = action.Card1.CardRules.AlternativeCosts.FindAll(a => a.Type == type);
            }

            // Each alternative doubles the options. For example, with alternatives A and B, the
            // list becomes main, main+B, main+A, main+A+B.
            if (alternativeCostsList.Count > 0)
            {
                foreach (AlternativeCost alternative in alternativeCostsList)
                {
                    var newCostOptions = new List<Costs>();
                    foreach (var costOption in allCostOptions)
                    {
                        newCostOptions.Add(costOption);
                        newCostOptions.Add(Costs.Combine(costOption, alternative.Costs));
                    }
                    allCostOptions = newCostOptions;
                }
            }

            var final = allCostOptions[0];
            if (allCostOptions.Count > 1)
            {
                final.Alternatives = allCostOptions.Skip(1).ToList();
            }
            return final;
        }

        /// <summary>
        /// Returns no cost when any state effect says to ignore additional costs for this card.
        /// Otherwise it combines every additional cost that GetAdditionalCosts returns.
        /// </summary>
        public Costs GetCombinedAdditionalCosts(CardInstance context, Server server, SpendingType type)
        {
            var extraCosts = Costs.NONE;
            if (IgnoreAllAdditionalCosts(context) == false)
            {
                var additionalCosts = GetAdditionalCosts(context, server, type);
                if (additionalCosts != null)
                {
                    foreach (var ac in additionalCosts)
                    {
                        extraCosts = Costs.Combine(extraCosts, ac.Costs_New);
                    }
                }
            }
            return extraCosts;
        }

        public bool IgnoreAllAdditionalCosts(CardInstance context)
        {
            foreach (StateEffect state in GetStateEffects())
            {
                if (state.IgnoreAllAdditionalCosts(context))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Printed cost plus each state effect's modifier, floored at 0. For example, a cost of 3
        /// with a -5 modifier gives 0.
        /// </summary>
        public int GetModifiedBaseCreditCostForCard(CardInstance card)
        {
            var finalCost = card.Info.Cost;

            foreach (var state in GetStateEffects())
            {
                finalCost += state.GetCostModifier(card);
            }

            finalCost = Math.Max(0, finalCost);

            return finalCost;
        }

        /// <summary>
        /// Starting clicks plus each state effect's click-cost modifier for the card, floored at 0.
        /// </summary>
        public int GetModifiedClickCostForCard(int startingClickCost, CardInstance card)
        {
            var finalCost = startingClickCost;

            foreach (var state in GetStateEffects())
            {
                finalCost += state.GetClickCostModifier(card);
            }

            finalCost = Math.Max(0, finalCost);

            return finalCost;
        }

        /// <summary>
        /// Activation cost plus any dynamic credit cost and state modifiers, floored at 0. Unlike
        /// GetModifiedCostForPaidAbility, it honours IgnoreAllCosts. Neither applies the action's
        /// CreditCostModifier.
        /// </summary>
        public Costs GetModifiedCostForPaidAbilityAction(AvailableAction action)
        {
            if (action.IgnoreAllCosts)
            {
                return Costs.NONE;
            }

            var baseCost = action.Ability.ActivationCost;
            if (action.Ability.DynamicCreditCostFunc != null)
            {
                baseCost.Credits += action.Ability.DynamicCreditCostFunc(this);
            }

            foreach (var state in GetStateEffects())
            {
                baseCost.Credits += state.GetCostModifier(action.Ability, action.Card1);
            }

            baseCost.Credits = Math.Max(0, baseCost.Credits);

            return baseCost;
        }

        public Costs GetModifiedCostForPaidAbility(Ability paidAbility, CardInstance cardWithAbility)
        {
            var baseCost = paidAbility.ActivationCost;
            if (paidAbility.DynamicCreditCostFunc != null)
            {
                baseCost.Credits += paidAbility.DynamicCreditCostFunc(this);
            }

            foreach (var state in GetStateEffects())
            {
                baseCost.Credits += state.GetCostModifier(paidAbility, cardWithAbility);
            }
            baseCost.Credits = Math.Max(0, baseCost.Credits);

            return baseCost;
        }

        /// <summary>
        /// Zeroes credits for IgnoreCreditCosts before the modifier is added, so a positive
        /// modifier still applies. The other action-cost builders below use the same order.
        /// </summary>
        public Costs GetIceInstallActionCost(AvailableAction action, Server server)
        {
            if (action.IgnoreAllCosts)
            {
                return Costs.NONE;
            }

            var mainCost = action.IgnoreInstallCosts ? Costs.NONE : Costs.FromCredits(server?.Ice?.Count ?? 0);
            var finalCost = action.IgnoreAdditionalCosts ? mainCost : Costs.Combine(mainCost, GetCombinedAdditionalCosts(null, server, SpendingType.Install));

            if (action.IgnoreCreditCosts)
            {
                finalCost.Credits = 0;
            }
            finalCost.Credits += action.CreditCostModifier;
            finalCost.Credits = Math.Max(0, finalCost.Credits);

            return finalCost;
        }

        /// <summary>
        /// The same ice price without any action flags, always including additional costs.
        /// </summary>
        public Costs GetIceInstallCost(Server server)
        {
            var mainCost = Costs.FromCredits(server?.Ice?.Count ?? 0);
            var additionalCosts = GetCombinedAdditionalCosts(null, server, SpendingType.Install);
            return Costs.Combine(mainCost, additionalCosts);
        }

        /// <summary>
        /// Assets and agendas have no base credit price, only additional install costs.
        /// </summary>
        public Costs GetAssetOrAgendaInstallActionCost(AvailableAction action, Server server)
        {
            if (action.IgnoreAllCosts)
            {
                return Costs.NONE;
            }

            var finalCost = action.IgnoreAdditionalCosts ? Costs.NONE : GetCombinedAdditionalCosts(null, server, SpendingType.Install);

            if (action.IgnoreCreditCosts)
            {
                finalCost.Credits = 0;
            }
            finalCost.Credits += action.CreditCostModifier;
            finalCost.Credits = Math.Max(0, finalCost.Credits);

            return finalCost;
        }

        public Costs GetAssetOrAgendaInstallCost(Server server)
        {
            return GetCombinedAdditionalCosts(null, server, SpendingType.Install);
        }

        /// <summary>
        /// The same cost with the install action's click added.
        /// </summary>
        public Costs GetAssetOrAgendaInstallCostPlusClick(Server server)
        {
            var cost = GetAssetOrAgendaInstallCost(server);
            cost.Clicks += 1;
            return cost;
        }

        /// <summary>
        /// The click part starts from the clicks in the additional costs and is then adjusted by
        /// card click modifiers. No base action click is added here.
        /// </summary>
        public Costs GetEventOrOpPlayActionCost(AvailableAction action)
        {
            if (action.IgnoreAllCosts)
            {
                return Costs.NONE;
            }

            var modifiedCost = GetModifiedBaseCreditCostForCard(action.Card1);
            var mainCost = new Costs()
            {
                Credits = modifiedCost,
            };
            var finalCost = action.IgnoreAdditionalCosts ? mainCost : Costs.Combine(mainCost, GetCombinedAdditionalCosts(action.Card1, null, SpendingType.Play));

            if (action.IgnoreCreditCosts)
            {
                finalCost.Credits = 0;
            }
            finalCost.Credits += action.CreditCostModifier;
            finalCost.Credits = Math.Max(0, finalCost.Credits);

            if (action.Card1.Info.HasXCost)
            {
                finalCost.XCredits = action.Card1.CardRules.XCostFunc;
            }
            finalCost.Clicks = GetModifiedClickCostForCard(finalCost.Clicks, action.Card1);
            return finalCost;
        }

        /// <summary>
        /// Play cost without action flags: additional costs plus the modified card cost, with card
        /// click modifiers applied to the additional clicks. The WithClick variant adds the
        /// action's click afterwards.
        /// </summary>
        public Costs GetEventOrOpPlayCost(CardInstance cardToPlay)
        {
            var modifiedCost = GetModifiedBaseCreditCostForCard(cardToPlay);
            var baseCosts = GetCombinedAdditionalCosts(cardToPlay, null, SpendingType.Play);
            baseCosts.Credits += modifiedCost;
            baseCosts.Clicks = GetModifiedClickCostForCard(baseCosts.Clicks, cardToPlay);
            return baseCosts;
        }

        public Costs GetEventOrOpPlayCostWithClick(CardInstance cardToPlay)
        {
            var costs = GetEventOrOpPlayCost(cardToPlay);
            costs.Clicks += 1;
            return costs;
        }

        /// <summary>
        /// Modified card cost plus additional rez costs, with the action flags applied in the same
        /// order as the other builders.
        /// </summary>
        public Costs GetRezActionCost(AvailableAction action)
        {
            if (action.IgnoreAllCosts)
            {
                return Costs.NONE;
            }

            var modifiedCost = GetModifiedBaseCreditCostForCard(action.Card1);
            var mainCost = new Costs() { Credits = modifiedCost };
            var finalCost = action.IgnoreAdditionalCosts ? mainCost : Costs.Combine(mainCost, GetCombinedAdditionalCosts(action.Card1, null, SpendingType.Rez));

            if (action.IgnoreCreditCosts)
            {
                finalCost.Credits = 0;
            }
            finalCost.Credits += action.CreditCostModifier;
            finalCost.Credits = Math.Max(0, finalCost.Credits);

            return finalCost;
        }

        public Costs GetRezCost(CardInstance cardToRez)
        {
            var modifiedCost = GetModifiedBaseCreditCostForCard(cardToRez);
            var additionalCosts = GetCombinedAdditionalCosts(cardToRez, null, SpendingType.Rez);
            additionalCosts.Credits += modifiedCost;
            return additionalCosts;
        }

        /// <summary>
        /// Same shape as the rez cost, using the Install spending type for additional costs.
        /// </summary>
        public Costs GetInstallRunnerCardActionCost(AvailableAction action)
        {
            if (action.IgnoreAllCosts)
            {
                return Costs.NONE;
            }

            int modifiedCost = GetModifiedBaseCreditCostForCard(action.Card1);
            var mainCost = new Costs()
            {
                Credits = modifiedCost,
            };
            var finalCost = action.IgnoreAdditionalCosts ? mainCost : Costs.Combine(mainCost, GetCombinedAdditionalCosts(action.Card1, null, SpendingType.Install));

            if (action.IgnoreCreditCosts)
            {
                finalCost.Credits = 0;
            }
            finalCost.Credits += action.CreditCostModifier;
            finalCost.Credits = Math.Max(0, finalCost.Credits);

            return finalCost;
        }

        public Costs GetInstallRunnerCardCost(CardInstance cardToPlay)
        {
            var modifiedCost = GetModifiedBaseCreditCostForCard(cardToPlay);
            var additionalCosts = GetCombinedAdditionalCosts(cardToPlay, null, SpendingType.Install);
            additionalCosts.Credits += modifiedCost;
            return additionalCosts;
        }

        /// <summary>
        /// Stealing and scoring have no base price. Only their additional costs apply.
        /// </summary>
        public Costs GetStealCost(CardInstance cardToSteal)
        {
            return GetCombinedAdditionalCosts(cardToSteal, null, SpendingType.Steal);
        }

        public Costs GetScoreCost(CardInstance cardToScore)
        {
            return GetCombinedAdditionalCosts(cardToScore, null, SpendingType.Score);
        }

        /// <summary>
        /// A run has no base price. Only additional run costs apply for the server, with the action
        /// flags applied.
        /// </summary>
        public Costs GetRunActionCost(AvailableAction action, Server server)
        {
            if (action.IgnoreAllCosts)
            {
                return Costs.NONE;
            }

            var additionalCosts = action.IgnoreAdditionalCosts ? Costs.NONE : GetCombinedAdditionalCosts(null, server, SpendingType.Run);
            if (action.IgnoreCreditCosts)
            {
                additionalCosts.Credits = 0;
            }
            additionalCosts.Credits += action.CreditCostModifier;
            additionalCosts.Credits = Math.Max(0, additionalCosts.Credits);
            return additionalCosts;
        }

        public Costs GetRunCost(Server serverToRun)
        {
            return GetCombinedAdditionalCosts(null, serverToRun, SpendingType.Run);
        }

        /// <summary>
        /// The fixed resource-trash cost combined with any additional TrashRunner costs for the
        /// card.
        /// </summary>
        public Costs GetFinalTagTrashCost(CardInstance cardToTrash)
        {
            var mainCost = Costs.TRASH_RESOURCE;
            var additionalCosts = GetCombinedAdditionalCosts(cardToTrash, null, SpendingType.TrashRunner);
            return Costs.Combine(mainCost, additionalCosts);
        }

        /// <summary>
        /// The accessed card's trash cost, 0 when it has none, plus state modifiers and floored at
        /// 0, combined with any additional TrashCorp costs.
        /// </summary>
        public Costs GetFinalCardAccessTrashCosts(CardInstance cardToTrash)
        {
            var trashBaseCost = cardToTrash.Info.TrashCost.GetValueOrDefault();
            foreach (var state in GetStateEffects())
            {
                trashBaseCost += state.GetTrashCostModifier(cardToTrash);
            }
            trashBaseCost = Math.Max(0, trashBaseCost);
            var mainCost = new Costs() { Credits = trashBaseCost };

            var additionalCosts = GetCombinedAdditionalCosts(cardToTrash, null, SpendingType.TrashCorp);
            return Costs.Combine(mainCost, additionalCosts);
        }

        /// <summary>
        /// Random accesses left in the current breach. The result is 0 when there is no breach.
        /// </summary>
        internal int GetRandomAccessesRemaining_ForClient()
        {
            Breach breach = TimingEngine.GetCurrentBreachOrNull();
            return breach != null ? breach.RandomAccessLimit - breach.RandomAccessedCards.Count : 0;
        }

        /// <summary>
        /// Instance ids of the Archives and root access candidates in the current breach, Archives
        /// first. The list is empty when there is no breach.
        /// </summary>
        internal List<int> GetAccessableCards_ForClient()
        {
            Breach breach = TimingEngine.GetCurrentBreachOrNull();
            if (breach != null)
            {
                Breach.AccessOptions accessOptions = breach.GetAccessOptions(this);
                return accessOptions.ArchiveCandidates.Concat(accessOptions.RootCandidates).Select(c => c.InstanceID).ToList();
            }
            return new List<int>();
        }

        /// <summary>
        /// Counts how many host links lie above the card. A root card is 0, a card hosted on it is
        /// 1, and a null card gives 0.
        /// </summary>
        internal static int GetHostDepth(CardInstance card)
        {
            var count = 0;
            CardInstance next = card;
            while (next?.HostParent != null)
            {
                count++;
                next = next.HostParent;
            }
            return count;
        }
    }
}
