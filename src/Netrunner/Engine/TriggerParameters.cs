/*
 * Carries the data that the rules engine passes around while it triggers and resolves abilities
 * and offers actions to players. TriggerParameters describes one in-game event.
 * AbilityInvocationData wraps an event with the state of an ability being resolved: targets,
 * decision responses and stored variables. AvailableAction describes one candidate player action
 * and can be compared, rendered as text or flattened to an id-based model. Each type has a
 * Convert(ConversionContext) that builds a counterpart whose references to cards, servers,
 * abilities, runs and activations are swapped for the context's equivalents, while plain values
 * are carried over unchanged.
 */
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
    /// <summary>
    /// A class of all the relevent info about source and subject for an in-game event that triggers things
    /// </summary>
    public class TriggerParameters
    {  
        public EventTrigger TriggerType;
        public RulesEffect EffectSource;
        public Run SubjectRun;
        public Ability SubjectAbility;
        public Server SubjectServer;
        public PlayerSide Player;
        public CardInstance OriginalCard;
        public List<CardInstance> OriginalCardList;
        public CardInstance SubjectCard;
        public List<CardInstance> SubjectCardList;
        public int CorpTraceStrength;
        public int RunnerTraceStrength;
        public int CorpCreditsSpent;
        public int RunnerCreditsSpent;
        public List<SpentCreditSource> CreditSourcesSpent;
        public TrashReason TrashReason;
        public bool SubjectCardWasInstalledWhenActivated;
        public int PreviousTagCount;
        public AbilityActivation ResolutionTimeActionSourceActivation;
        public DamageType DamageType;
        public int DamageAmount;

        /// <summary>
        /// Only TrashEffect and DamageEffect sources are consulted, comparing their Instigator or
        /// ResponsiblePlayer with the given side. Any other effect type, and a null EffectSource,
        /// gives false.
        /// </summary>
        public bool IsTrashBySide(PlayerSide side)
        {
            if (EffectSource is TrashEffect te) return te.Instigator == side;
            if(EffectSource is DamageEffect de) return de.ResponsiblePlayer == side;
            return false;
        }

        /// <summary>
        /// MemberwiseClone copies every value field (trace strengths, credits spent, TrashReason,
        /// DamageType, DamageAmount and so on). Each reference field is then overwritten with its
        /// counterpart from the context. A reference field left out of this list would keep
        /// pointing at the source object.
        /// </summary>
        public TriggerParameters Convert(ConversionContext context)
        {
            var p = (TriggerParameters)MemberwiseClone();
            p.EffectSource = context.GetRulesEffect(EffectSource);
            p.SubjectRun = context.GetRulesStateMachine<Run>(SubjectRun);
            p.SubjectAbility = context.GetAbility(SubjectAbility);
            p.SubjectServer = context.GetServer<Server>(SubjectServer);
            p.OriginalCard = context.GetCardInstance(OriginalCard);
            p.OriginalCardList = context.GetCardInstanceList(OriginalCardList);
            p.SubjectCard = context.GetCardInstance(SubjectCard);
            p.SubjectCardList = context.GetCardInstanceList(SubjectCardList);
            // A null list stays null rather than becoming empty, and each entry becomes a new
            // SpentCreditSource built through its own Convert.
            p.CreditSourcesSpent = CreditSourcesSpent?.Select(s => s.Convert(context)).ToList();
            p.ResolutionTimeActionSourceActivation = context.GetAbilityActivation(ResolutionTimeActionSourceActivation);
            return p;
        }
    }

    public class SpentCreditSource
    {
        public CreditSourceType Type;
        public CardInstance SourceCard;
        public int Amount;

        /// <summary>
        /// Builds a fresh instance rather than cloning. SourceCard is the only field remapped
        /// through the context; Type and Amount are copied as-is.
        /// </summary>
        public SpentCreditSource Convert(ConversionContext context)
        {
            return new SpentCreditSource
            {
                Type = Type,
                SourceCard = context.GetCardInstance(SourceCard),
                Amount = Amount
            };
        }
    }

    /// <summary>
    /// Consolidation of trigger parameters with some state changeable as an ability resolves.
    /// </summary>
    public class AbilityInvocationData
    {
        public Ability SourceAbility;
        public CardInstance SourceCard;
        public TriggerParameters TriggerParameters;

        /// <summary>
        /// Responses keyed by choice name. GetTypedDecision reads them either by that name or, when
        /// no name is given, by response type alone.
        /// </summary>
        public Dictionary<string, DecisionResponse> DecisionResponses = new Dictionary<string, DecisionResponse>();

        public int X;

        /// <summary>
        /// Three levels of nesting: target group, then target index within the group, then the
        /// cards chosen for that target. For example, TargetGroups[0][1][0] is the first card of
        /// the second target in the first group, which is what GetTarget(0, 1) returns.
        /// </summary>
        public List<List<List<CardInstance>>> TargetGroups = new List<List<List<CardInstance>>>();
        public List<CardInstance> SearchedCards = new List<CardInstance>();
        public CardInstance PrechosenTarget;
        public CardInstance LoopCard;
        public Dictionary<string, bool> NestedCostPayments = new Dictionary<string, bool>();

        /// <summary>
        /// Untyped per-resolution storage written by Store and read by Retrieve. Convert passes
        /// each value through ConvertGenericObject so that stored references can be remapped.
        /// </summary>
        private Dictionary<string, object> mGenericResolutionData = new Dictionary<string, object>();
        public CardInstanceZoneType PlayedFromZone;

        /// <summary>
        /// ResolutionHistory is built from the same game state this invocation is bound to.
        /// </summary>
        public AbilityInvocationData(CGameState gameState, TimingEngine timingEngine)
        {
            GameState = gameState;
            TimingEngine = timingEngine;
            ResolutionHistory = new History(gameState);
        }

        public CGameState GameState { get; private set; }
        public TimingEngine TimingEngine { get; private set; }
        public History ResolutionHistory { get; private set; }

        /// <summary>
        /// The new instance is bound to the context's game state and timing engine. The pairing of
        /// this instance with the new one is registered with the context before any nested member
        /// is converted.
        /// </summary>
        public AbilityInvocationData Convert(ConversionContext context)
        {
            var i = new AbilityInvocationData(context.GameState, context.TimingEngine);
            context.AddAbilityInvocationData(this, i);
            i.SourceAbility = context.GetAbility(SourceAbility);
            i.SourceCard = context.GetCardInstance(SourceCard);
            // Rebuilds all three levels of lists, so the shape of the groups is kept and every
            // card is looked up in the context.
            i.TargetGroups = TargetGroups.Select(ti => ti.Select(tl => tl.Select(c => context.GetCardInstance(c)).ToList()).ToList()).ToList();
            i.SearchedCards = context.GetCardInstanceList(SearchedCards);
            i.PrechosenTarget = context.GetCardInstance(PrechosenTarget);
            i.LoopCard = context.GetCardInstance(LoopCard);
            i.PlayedFromZone = PlayedFromZone;
            i.X = X;
            // The copy constructors give the new instance its own dictionaries, but the
            // DecisionResponse values inside are the same objects, not duplicates.
            i.DecisionResponses = new Dictionary<string, DecisionResponse>(DecisionResponses);
            i.NestedCostPayments = new Dictionary<string, bool>(NestedCostPayments);
            i.TriggerParameters = TriggerParameters?.Convert(context);
            i.ResolutionHistory = ResolutionHistory.Convert(context);
            i.mGenericResolutionData = mGenericResolutionData.ToDictionary(kvp => kvp.Key, kvp => context.ConvertGenericObject(kvp.Value));        
            return i;
        }

        /// <summary>
        /// MemberwiseClone shares TargetGroups, SearchedCards, DecisionResponses,
        /// NestedCostPayments and the generic data dictionary with the original. A Store or a
        /// target change made through the copy is therefore visible through the original.
        /// </summary>
        public AbilityInvocationData GetShallowCopy()
        {
            return (AbilityInvocationData)MemberwiseClone();
        }

        public List<CardInstance> GetTargetList(int targetGroupIndex, int targetIndex)
        {
            return TargetGroups[targetGroupIndex][targetIndex];
        }

        public CardInstance GetTarget(int targetGroupIndex, int targetIndex)
        {
            // Takes the first card of the target list, so an empty list throws from the List
            // indexer.
            return GetTargetList(targetGroupIndex, targetIndex)[0];
        }

        /// <summary>
        /// Only an empty target list yields null. An out-of-range group or target index still
        /// throws.
        /// </summary>
        public CardInstance GetTargetOrNull(int targetGroupIndex, int targetIndex)
        {
            var list = GetTargetList(targetGroupIndex, targetIndex);
            if (list.Count == 0) return null;
            return list[0];
        }

        public CardInstance GetTarget(int targetIndex)
        {
            return GetTarget(0, targetIndex);
        }

        public CardInstance GetTarget()
        {
            return GetTarget(0, 0);
        }

        /// <summary>
        /// Tolerant at every level: no groups, an empty first group, or an empty first list all
        /// give null instead of throwing.
        /// </summary>
        public CardInstance GetTargetOrNull()
        {
            var firstGroup = TargetGroups.FirstOrDefault();

            if(firstGroup == null)
            {
                return null;
            }

            var firstList = firstGroup.FirstOrDefault();

            if (firstList == null)
            {
                return null;
            }

            return firstList.FirstOrDefault();
        }

        /// <summary>
        /// Asserts that there is exactly one group, so callers working with several groups must
        /// pass the group index explicitly.
        /// </summary>
        public List<CardInstance> GetTargetList(int targetIndex)
        {
            Asserts.True(TargetGroups.Count == 1, "Better to be explicit when multiple groups");
            return GetTargetList(0, targetIndex);
        }

        public List<CardInstance> GetTargetList()
        {
            Asserts.True(TargetGroups.Count == 1 && TargetGroups[0].Count == 1, "Better to be explicit when multiple groups or lists");
            return GetTargetList(0, 0);
        }

        /// <summary>
        /// Flattens the only group's lists in order. For example, [[A], [B, C]] becomes [A, B, C].
        /// </summary>
        public List<CardInstance> GetCombinedTargetLists()
        {
            Asserts.True(TargetGroups.Count == 1, "Better to be explicit when multiple groups");
            return TargetGroups[0].SelectMany(list => list).ToList();
        }

        /// <summary>
        /// Overwrites any value already stored under the same name.
        /// </summary>
        public void Store(string variableName, object data)
        {
            mGenericResolutionData[variableName] = data;
        }

        /// <summary>
        /// A missing key throws KeyNotFoundException, so callers should check HasLocalDataKey
        /// first. The cast needs the exact stored type for value types: a stored int read with
        /// Retrieve&lt;long&gt; throws InvalidCastException.
        /// </summary>
        public T Retrieve<T>(string variableName)
        {
            return (T)mGenericResolutionData[variableName];
        }

        public bool HasLocalDataKey(string variableName)
        {
            return mGenericResolutionData.ContainsKey(variableName);
        }

        #region Getting chosen cards from decsion responses

        /// <summary>
        /// With no name, Single throws unless exactly one stored response is of type T. With a
        /// name, a missing key throws, and a response of another type comes back as null through
        /// the as-cast.
        /// </summary>
        public T GetTypedDecision<T>(string choiceName = null) where T : DecisionResponse
        {   
            if(choiceName == null)
            {
                return DecisionResponses.Values.Where(v => v is T).Single() as T;
            }
            else
            {
                return DecisionResponses[choiceName] as T;
            }
        }

        public List<CardInstance> GetChosenCards(string choiceName)
        {
            var choice = GetTypedDecision<ChooseCardsResponse>(choiceName);

            // A null response yields an empty list. Otherwise the chosen ids are resolved to card
            // instances through GameState.
            return choice == null ? new List<CardInstance>() : choice.ChosenCards.Select(id => GameState.GetInstanceFromId(id)).ToList();
        }

        /// <summary>
        /// Asserts that the response exists and that exactly one index was chosen.
        /// </summary>
        public int GetSimpleOptionChoice(string choiceName = null)
        {
            var simpleOptionResponse = GetTypedDecision<SelectSimpleOptionResponse>(choiceName);
            Asserts.True(simpleOptionResponse != null);
            Asserts.True(simpleOptionResponse.ChosenIndices.Count == 1);
            return simpleOptionResponse.ChosenIndices[0];
        }

        public List<int> GetSimpleOptionChoices(string choiceName = null)
        {
            var simpleOptionResponse = GetTypedDecision<SelectSimpleOptionResponse>(choiceName);
            Asserts.True(simpleOptionResponse != null);
            return simpleOptionResponse.ChosenIndices;
        }

        /// <summary>
        /// Takes no choice name, so exactly one NumericDecisionResponse must be stored. GetCardName
        /// has the same requirement for SelectCardNameResponse.
        /// </summary>
        public int GetNumericChoice()
        {
            var decisionResponse = GetTypedDecision<NumericDecisionResponse>();
            Asserts.True(decisionResponse != null);
            return decisionResponse.Value;
        }

        public string GetCardName()
        {
            var nameResponse = GetTypedDecision<SelectCardNameResponse>();
            Asserts.True(nameResponse != null);
            return nameResponse.Name;
        }

        /// <summary>
        /// The response is dereferenced without a check, so it must be present and of type
        /// SelectServerResponse. Its Choice id is then resolved through GameState.
        /// </summary>
        public Server GetChosenServer(string choiceName = null)
        {
            var selectServerResponse = GetTypedDecision<SelectServerResponse>(choiceName);
            return GameState.GetServerByID(selectServerResponse.Choice);
        }

        public int GetChosenServerId(string choiceName = null)
        {
            var selectServerResponse = GetTypedDecision<SelectServerResponse>(choiceName);
            return selectServerResponse.Choice;
        }

        public List<List<CardInstance>> GetChosenGroups(string choiceName = null)
        {
            var groupResponse = GetTypedDecision<GroupCardsResponse>(choiceName);
            // Keeps the order of the groups and of the ids within each group while resolving every
            // id to a card instance.
            return groupResponse.OrderedGroups.Select(group => group.Select(id => GameState.GetInstanceFromId(id)).ToList()).ToList();
        }
        #endregion
    }

    public class AvailableAction
    {
        public PlayerActionType Type;
        public CardInstance Card1;
        public CardInstance Card2;
        public Server Server;
        public Ability Ability;
        public AbilityActivation AbilityActivationSource;
        public AbilityActivation PendingTrigger;
        public AutoTriggerStep AutoTriggerStep;
        public bool IsMandatoryTrigger;
        public bool IsAssumedTrigger;
        public bool ConfirmNoRezBeforeStartOfTurn { get; internal set; }
        public bool Suggested { get; internal set; }
        public int CreditCostModifier;
        public int InstallRezTotalDiscount;
        /// <summary>
        /// DestinationIndex and InstallDiscountAmount both default to -1, and ToModel passes them
        /// on unchanged.
        /// </summary>
        public int DestinationIndex = -1;
        public int InstallDiscountAmount = -1;
        public bool IgnoreAllCosts;
        public bool IgnoreAdditionalCosts;
        public bool IgnoreInstallCosts;
        public bool IgnoreCreditCosts;
        public List<Server> ProhibitedServers; 
        public bool RemoveFromGameAfterResolvingEventOrOp;
        public bool FaceUp;

        /// <summary>
        /// Tests whether two actions are the same choice, not whether all their fields are equal.
        /// Type and FaceUp must match, and then a per-type key is compared. For example, two Rez
        /// actions on the same Card1 match even if their CreditCostModifier values differ.
        /// </summary>
        public static bool ActionsAreTheSame(AvailableAction a, AvailableAction b)
        {
            if (a.Type != b.Type)
            {
                return false;
            }

            if(a.FaceUp != b.FaceUp)
            {
                return false;
            }

            switch(a.Type)
            {
                case PlayerActionType.PlayEventOrOp:
                case PlayerActionType.InstallCorp:
                case PlayerActionType.InstallRunner:
                case PlayerActionType.Score:
                case PlayerActionType.TagTrash:
                case PlayerActionType.Rez:
                case PlayerActionType.SelectTrigger:
                case PlayerActionType.Advance:
                    return a.Card1 == b.Card1;
                // When a has no source activation, b must have none either. When a does have one,
                // b's source is not checked. The result can therefore depend on argument order: a
                // with a source and b without still match if their card and ability agree.
                case PlayerActionType.Activate:
                    if(a.AbilityActivationSource == null)
                    {
                        return b.AbilityActivationSource == null && a.Card1 == b.Card1 && a.Ability == b.Ability;
                    }

                    return a.Card1 == b.Card1 && a.Ability == b.Ability;
                // For these types, matching Type and FaceUp is enough.
                case PlayerActionType.ClickForCredit:
                case PlayerActionType.ClickToDraw:
                    return true;
                // Every other type, including Run and Purge, compares as different even when both
                // actions are identical, for example two Run actions on the same server.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as TriggerParameters.Convert: clone, then remap each reference
        /// field. A null ProhibitedServers list stays null.
        /// </summary>
        public AvailableAction Convert(ConversionContext context)
        {
            var c = (AvailableAction)MemberwiseClone();
            c.Card1 = context.GetCardInstance(Card1);
            c.Card2 = context.GetCardInstance(Card2);
            c.Server = context.GetServer<Server>(Server);
            c.AbilityActivationSource = context.GetAbilityActivation(AbilityActivationSource);
            c.PendingTrigger = context.GetAbilityActivation(PendingTrigger);
            c.Ability = context.GetAbility(Ability);
            c.ProhibitedServers = ProhibitedServers?.Select(s => context.GetServer<Server>(s)).ToList();
            return c;
        }

        /// <summary>
        /// The clone shares the ProhibitedServers list with the original.
        /// </summary>
        public AvailableAction GetShallowCopy()
        {
            return (AvailableAction)MemberwiseClone();
        }

        /// <summary>
        /// Flattens each reference into an id, using -1 when the reference is null. For example, an
        /// action with no Card2 gets Card2Id = -1. ProhibitedServers is not carried into the model.
        /// </summary>
        public AvailableActionModel ToModel()
        {
            return new AvailableActionModel
            {
                Type = Type,
                Card1Id = Card1?.InstanceID ?? -1,
                Card2Id = Card2?.InstanceID ?? -1,
                AbilityId = Ability?.AbilityId ?? -1,
                ServerId = Server?.InstanceID ?? -1,
                AbilityActivationSourceId = AbilityActivationSource?.AbilityActivationId ?? -1,
                TriggerId = PendingTrigger?.AbilityActivationId ?? -1,
                AutoTriggerStep = AutoTriggerStep,
                IsAssumedTrigger = IsAssumedTrigger,
                IsMandatoryTrigger = IsMandatoryTrigger,
                ConfirmNoRezBeforeStartOfTurn = ConfirmNoRezBeforeStartOfTurn,
                CreditCostModifier = CreditCostModifier,
                InstallRezTotalDiscount = InstallRezTotalDiscount,
                InstallDiscountAmount = InstallDiscountAmount,
                DestinationIndex = DestinationIndex,
                IgnoreAdditionalCosts = IgnoreAdditionalCosts,
                IgnoreAllCosts = IgnoreAllCosts,
                IgnoreCreditCosts = IgnoreCreditCosts,
                IgnoreInstallCosts = IgnoreInstallCosts,
                Suggested = Suggested,
                RemoveFromGameAfterResolvingEventOrOp = RemoveFromGameAfterResolvingEventOrOp,
                FaceUp = FaceUp
            };
        }

        /// <summary>
        /// The PlayEventOrOp, InstallRunner and InstallCorp cases read Card1.Zone, so Card1 must be
        /// set for them. Any type without a case falls through to the "???" text.
        /// </summary>
        public override string ToString()
        {
            switch(Type)
            {
                case PlayerActionType.Activate:
                    return $"Activate {Card1} - {Ability}";
                case PlayerActionType.Advance:
                    return $"Advance {Card1}";
                case PlayerActionType.SelectTrigger:
                    return $"Select to trigger {Card1}";
                case PlayerActionType.ClickForCredit:
                    return "Click for credit";
                case PlayerActionType.PassPrevention:
                    return "Pass Prevention";
                case PlayerActionType.PassPriority:
                    return "Pass Priority";
                case PlayerActionType.Rez:
                    return $"Rez {Card1}";
                case PlayerActionType.ClickToDraw:
                    return "Click to draw";
                case PlayerActionType.PlayEventOrOp:
                    return $"Play {Card1}" + (Card2 != null ? $" on {Card2}" : "") + $" from {Card1.Zone}";
                case PlayerActionType.Purge:
                    return "Purge virus counters";
                case PlayerActionType.TagTrash:
                    return $"Trash {Card1}";
                case PlayerActionType.BasicAccessTrash:
                    return "Trash accessed card";
                case PlayerActionType.InstallRunner:
                    return $"Install {Card1}" + (Card2 != null ? $" on {Card2}" : "") + $" from {Card1.Zone}";
                case PlayerActionType.InstallCorp:
                    // A host card takes precedence over the server. Without one, a null Server is
                    // described as an install to a new remote.
                    if (Card2 != null) return $"Host {Card1} on {Card2} from {Card1.Zone}";
                    if (Server == null) return $"Install {Card1}{(FaceUp ? " faceup" : "")} to new remote from {Card1.Zone}"; 
                    return $"Install {Card1} to {Server}{(FaceUp ? " faceup" : "")} from {Card1.Zone}";
                case PlayerActionType.Run:
                    return $"Run {Server}";
                case PlayerActionType.ShakeTag:
                    return $"Shake Tag";
                case PlayerActionType.Score:
                    return $"Score {Card1}";
                case PlayerActionType.Wish:
                    return "Wish";
            }
            return $"??? - {Type}";
        }
    }
}
