/*
 * Models one card in a game and derives its current values. The constructor builds the rules for
 * each face, spawns static effects and registers the card with the game state. SetZone and
 * SetCardState keep the game's active-card set in step with IsActive and mark state effects dirty.
 * Each GetFinal method starts from the printed CardInfo values and folds in every effect the game
 * state returns, so results depend on the effect list at the moment of the call. Convert clones
 * the card into another game through a ConversionContext, and local data is a string-keyed store
 * cleared by rules scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
    /// <summary>
    /// One physical card in a game.  A card that changes zones (trash, score, steal...) becomes a new instance; the old
    /// one goes to cold storage and the two are linked through OldVersion/NewVersion.
    /// </summary>
    public class CardInstance
    {
        public CardInfo Info;

        public int InstanceID { get; private set; }

        /// Index of this card among all the card instances of the game, in creation order
        public ushort CardSpecificIndex { get; private set; }

        public CGameState GameState { get; private set; }
        public TimingEngine TimingEngine { get; private set; }

        public CardRules CardRules { get; private set; }
        /// <summary>
        /// Rules of the face not showing, or null for a single-faced card; FlipDualFaceCard swaps
        /// it with CardRules.
        /// </summary>
        private CardRules mOtherFaceRules;
        /// <summary>
        /// Toggled on each flip, so two flips return it to false.
        /// </summary>
        public bool Flipped { get; private set; }

        public CardInstanceZoneType Zone { get; private set; }
        public CardInstanceZoneType LastZone;
        public CardState CardState { get; private set; }

        public Server Server;
        public Server LastServer;

        public CardInstance HostParent;
        public List<CardInstance> HostChildren = new List<CardInstance>();

        public CardInstance OldVersion;
        public CardInstance NewVersion;

        /// <summary>
        /// Each override lets one side see the card whatever its face state; CanBeSeenByPlayer
        /// checks them.
        /// </summary>
        public bool CorpVisibilityOverride;
        public bool RunnerVisibilityOverride;

        public int AdvancementTokens;
        public int AgendaCounters;
        public int PowerCounters;
        public int VirusCounters;
        public int Credits;
        public int BadPublicity;

        public bool Loaded;

        /// <summary>
        /// FlipDualFaceCard removes from this list the effects whose static-ability source belongs
        /// to the outgoing face.
        /// </summary>
        public List<StateEffect> StateEffects = new List<StateEffect>();

        /// <summary>
        /// GetFinalSubroutines reads these three lists in this order. GrantSubroutine_Before
        /// inserts at the front of the first list and GrantSubroutine_New appends to the last; this
        /// class never writes the variable list.
        /// </summary>
        public List<Ability> PrependedSubroutines = new List<Ability>();
        public List<Ability> VariableSubroutines = new List<Ability>();
        public List<Ability> AddedSubroutines = new List<Ability>();

        /// <summary>
        /// Two dictionaries keyed by variable name, one for the value and one for the scope it
        /// expires with. StoreLocalData and RemoveScopedLocalData always write and remove both, so
        /// the key sets stay equal.
        /// </summary>
        private Dictionary<string, object> mLocalData = new Dictionary<string, object>();
        private Dictionary<string, RulesScope> mLocalDataScopes = new Dictionary<string, RulesScope>();

        /// <summary>
        /// Rules come from CardInfo.RulesClass through its parameterless constructor, or a plain
        /// CardRules when no class is given. Both faces are bound to this card before static
        /// effects spawn, and only the showing face spawns them. The card is added to
        /// AllCardInstances but not to the active set, and state effects are marked dirty last.
        /// </summary>
        public CardInstance(CardInfo info, TimingEngine timingEngine, CGameState gameState, int id, ushort index)
        {
            Info = info;
            TimingEngine = timingEngine;
            GameState = gameState;
            InstanceID = id;
            CardSpecificIndex = index;

            CardRules = info.RulesClass != null ? (CardRules)Activator.CreateInstance(info.RulesClass) : new CardRules();
            InstantiateRules(CardRules);
            if (CardRules.FlipSideRules != null)
            {
                mOtherFaceRules = CardRules.FlipSideRules;
                InstantiateRules(mOtherFaceRules);
            }
            CardRules.SpawnStaticAbilityEffects(this);

            GameState.AllCardInstances.Add(this);
            GameState.MarkStateEffectDirty();
        }

        /// <summary>
        /// Binds the rules to this card, its info and the game's id generator before OnInstantiate
        /// runs, so OnInstantiate can use them.
        /// </summary>
        private void InstantiateRules(CardRules rules)
        {
            rules.Card = this;
            rules.Info = Info;
            rules.IdGenerator = GameState.IdGenerator;
            rules.OnInstantiate();
        }

        /// <summary>
        /// Clones the card into the given conversion context.
        /// The converted card is registered with the context before anything it refers to is converted, because those
        /// objects (hosts, hosted cards, servers, state effects and their activations) refer back to it.  The rules
        /// object and its abilities are never mutated after OnInstantiate, so the copy shares them with the original;
        /// only abilities created at resolution time (delayed triggers) are cloned, by ConversionContext.GetAbility.
        /// </summary>
        public CardInstance Convert(ConversionContext context)
        {
            // MemberwiseClone copies every field shallowly. Value fields such as counters, zone,
            // state and Flipped carry over unchanged, and each reference into the old game is
            // replaced below.
            CardInstance converted = (CardInstance)this.MemberwiseClone();
            context.AddCardInstance(converted);

            converted.GameState = context.GameState;
            converted.TimingEngine = context.TimingEngine;

            converted.Server = context.GetServer<Server>(Server);
            converted.LastServer = context.GetServer<Server>(LastServer);

            converted.HostParent = context.GetCardInstance(HostParent);
            converted.HostChildren = context.GetCardInstanceList(HostChildren);

            converted.OldVersion = context.GetCardInstance(OldVersion);
            converted.NewVersion = context.GetCardInstance(NewVersion);

            converted.StateEffects = context.GetStateEffectList(StateEffects);

            converted.PrependedSubroutines = context.GetAbilityList(PrependedSubroutines);
            converted.VariableSubroutines = context.GetAbilityList(VariableSubroutines);
            converted.AddedSubroutines = context.GetAbilityList(AddedSubroutines);

            // Each local data value goes through the context's ConvertGenericObject. Both
            // dictionaries are new, so later writes on either card do not reach the other.
            converted.mLocalData = mLocalData.ToDictionary(kvp => kvp.Key, kvp => context.ConvertGenericObject(kvp.Value));
            converted.mLocalDataScopes = new Dictionary<string, RulesScope>(mLocalDataScopes);

            return converted;
        }

        public override string ToString()
        {
            return $"{Info.Title} ({InstanceID})";
        }

        #region Zone and state

        /// <summary>
        /// Zone and state changes both go through UpdateActiveState, so the active set follows
        /// IsActive.
        /// </summary>
        public void SetZone(CardInstanceZoneType zone)
        {
            Zone = zone;
            UpdateActiveState();
        }

        public void SetCardState(CardState state)
        {
            CardState = state;
            UpdateActiveState();
        }

        private void UpdateActiveState()
        {
            // State effects are marked dirty on every zone or state change, whether or not the
            // card's active status changed.
            if (IsActive)
            {
                GameState.ActiveCardInstances.Add(this);
            }
            else
            {
                GameState.ActiveCardInstances.Remove(this);
            }
            GameState.MarkStateEffectDirty();
        }

        /// <summary>
        /// Whether the card's abilities are live: identities, rezzed Corp cards, face up installed Runner cards, events
        /// and operations being played or hosted as condition counters, and agendas in the Corp's score area.
        /// </summary>
        public bool IsActive
        {
            get
            {
                switch (Zone)
                {
                    case CardInstanceZoneType.CorpId:
                    case CardInstanceZoneType.RunnerId:
                    case CardInstanceZoneType.EventOpPlayZone:
                    case CardInstanceZoneType.HostedConditionCounter:
                    case CardInstanceZoneType.CorpScorePile:
                        return true;
                    // An installed Corp card counts only when rezzed and an installed Runner card
                    // only when face up; e.g. unrezzed ice in CorpInstalled is inactive. Cards in
                    // the Runner's score pile are never active, unlike those in the Corp's.
                    case CardInstanceZoneType.CorpInstalled:
                        return CardState == CardState.Rezzed;
                    case CardInstanceZoneType.Rig:
                        return CardState == CardState.FaceUp;
                    default:
                        return false;
                }
            }
        }

        public bool IsRezzed
        {
            get { return CardState == CardState.Rezzed; }
        }

        public bool IsInstalled()
        {
            return Zone == CardInstanceZoneType.CorpInstalled || Zone == CardInstanceZoneType.Rig;
        }

        /// <summary>
        /// Wider than IsActive: it includes both score piles and installed cards whatever their
        /// face state.
        /// </summary>
        public bool IsInPlayArea()
        {
            switch (Zone)
            {
                case CardInstanceZoneType.CorpId:
                case CardInstanceZoneType.RunnerId:
                case CardInstanceZoneType.CorpInstalled:
                case CardInstanceZoneType.Rig:
                case CardInstanceZoneType.CorpScorePile:
                case CardInstanceZoneType.RunnerScorePile:
                case CardInstanceZoneType.EventOpPlayZone:
                case CardInstanceZoneType.HostedConditionCounter:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The position of the card in the list of its zone (for installed Corp cards, in its server's ice or root),
        /// or -1 if it is not in one.
        /// </summary>
        public int GetIndexInZone()
        {
            switch (Zone)
            {
                case CardInstanceZoneType.HQ:
                    return GameState.HQ.Hand.IndexOf(this);
                case CardInstanceZoneType.RnD:
                    return GameState.RnD.Deck.IndexOf(this);
                case CardInstanceZoneType.Archives:
                    return GameState.Archives.Discard.IndexOf(this);
                case CardInstanceZoneType.CorpInstalled:
                    // An installed Corp card with no server gives -1, like cards in zones with no
                    // list, such as the play zone or an identity zone.
                    if (Server == null)
                    {
                        return -1;
                    }
                    // Ice is counted among its server's ice and anything else among the server
                    // root, so index 0 means something different in each.
                    return IsIce ? Server.Ice.IndexOf(this) : Server.Root.IndexOf(this);
                case CardInstanceZoneType.Grip:
                    // Grip positions come from GetGripForRevealOrTrash, the same list GetResponse
                    // logs.
                    return GameState.GetGripForRevealOrTrash().IndexOf(this);
                case CardInstanceZoneType.Stack:
                    return GameState.Stack.IndexOf(this);
                case CardInstanceZoneType.Heap:
                    return GameState.Heap.IndexOf(this);
                case CardInstanceZoneType.Rig:
                    return GameState.Rig.IndexOf(this);
                case CardInstanceZoneType.CorpScorePile:
                    return GameState.CorpScorePile.IndexOf(this);
                case CardInstanceZoneType.RunnerScorePile:
                    return GameState.RunnerScorePile.IndexOf(this);
                case CardInstanceZoneType.CorpExile:
                    return GameState.CorpExile.IndexOf(this);
                case CardInstanceZoneType.RunnerExile:
                    return GameState.RunnerExile.IndexOf(this);
                case CardInstanceZoneType.SetAside:
                    return GameState.SetAside.IndexOf(this);
                default:
                    return -1;
            }
        }

        public void FlipDualFaceCard()
        {
            // Captured before the swap, because CardRules changes below. Effects from other
            // sources stay in StateEffects.
            List<StaticAbility> oldStaticAbilities = CardRules.GetStaticAbilities();
            StateEffects.RemoveAll(se => se.StaticAbilitySource != null && oldStaticAbilities.Contains(se.StaticAbilitySource));

            CardRules newFace = mOtherFaceRules;
            mOtherFaceRules = CardRules;
            CardRules = newFace;
            Flipped = !Flipped;

            CardRules.SpawnStaticAbilityEffects(this);
            GameState.MarkStateEffectDirty();
        }

        #endregion

        #region Visibility

        /// <summary>
        /// Checks run in order: a face-up or rezzed card is public, then the side's override
        /// applies, then any effect that reveals the card. After that a hidden card is seen only by
        /// its own side, and never while in R&amp;D or the Stack. E.g. a facedown Corp card in HQ
        /// is visible to the Corp and hidden from the Runner unless overridden or revealed.
        /// </summary>
        public bool CanBeSeenByPlayer(PlayerSide side)
        {
            if (CardState == CardState.FaceUp || CardState == CardState.Rezzed)
            {
                return true;
            }

            if (side == PlayerSide.Corporation && CorpVisibilityOverride)
            {
                return true;
            }

            if (side == PlayerSide.Runner && RunnerVisibilityOverride)
            {
                return true;
            }

            // The effect scan runs only after the cheaper field checks fail.
            if (GameState.GetStateEffects().Any(state => state.IsRevealed(this)))
            {
                return true;
            }

            // Players see their own hidden cards, except those in their draw pile
            if (side != Info.Side)
            {
                return false;
            }
            return Zone != CardInstanceZoneType.RnD && Zone != CardInstanceZoneType.Stack;
        }

        /// <summary>
        /// The name of the card as both players may read it
        /// </summary>
        public string GetAnonymizedName()
        {
            // The title is shown only if both sides can see the card. Otherwise the placeholder
            // reveals only whether an installed Corp card is ice.
            if (CanBeSeenByPlayer(PlayerSide.Corporation) && CanBeSeenByPlayer(PlayerSide.Runner))
            {
                return Info.Title;
            }

            if (Zone == CardInstanceZoneType.CorpInstalled)
            {
                return IsIce ? "unrezzed ice" : "unrezzed card";
            }
            return "facedown card";
        }

        #endregion

        #region Card types

        public bool IsIce
        {
            get { return Info.Type == CardType.ICE; }
        }

        public bool IsProgram
        {
            get { return Info.Type == CardType.Program; }
        }

        public bool IsResource
        {
            get { return Info.Type == CardType.Resource; }
        }

        public bool IsProgramOrHardware
        {
            get { return Info.Type == CardType.Program || Info.Type == CardType.Hardware; }
        }

        /// <summary>
        /// Subtype-based checks read GetFinalSubtypes, so subtypes granted by effects count; type
        /// checks read only the printed type.
        /// </summary>
        public bool IsVirtualResource
        {
            get { return IsResource && GetFinalSubtypes().Contains(Subtype.Virtual); }
        }

        public bool IsRunEvent
        {
            get { return Info.Type == CardType.Event && GetFinalSubtypes().Contains(Subtype.Run); }
        }

        public bool IsIceBreaker
        {
            get { return GetFinalSubtypes().Contains(Subtype.Icebreaker); }
        }

        public bool IsVirus
        {
            get { return GetFinalSubtypes().Contains(Subtype.Virus); }
        }

        public bool IsBioroid
        {
            get { return GetFinalSubtypes().Contains(Subtype.Bioroid); }
        }

        public bool CorpInstallable
        {
            get
            {
                return Info.Type == CardType.Agenda || Info.Type == CardType.Asset ||
                       Info.Type == CardType.ICE || Info.Type == CardType.Upgrade;
            }
        }

        public bool RunnerInstallable
        {
            get
            {
                return Info.Type == CardType.Program || Info.Type == CardType.Hardware ||
                       Info.Type == CardType.Resource;
            }
        }

        /// <summary>
        /// Agendas can be installed and sit in a root but are not a rezzable type.
        /// </summary>
        public bool IsRezzableType
        {
            get
            {
                return Info.Type == CardType.Asset || Info.Type == CardType.ICE || Info.Type == CardType.Upgrade;
            }
        }

        public bool CanBeInRoot
        {
            get
            {
                return Info.Type == CardType.Agenda || Info.Type == CardType.Asset || Info.Type == CardType.Upgrade;
            }
        }

        #endregion

        #region Final values after state effects

        private bool LosesAllAbilities()
        {
            // When true, the paid and triggered ability getters drop printed abilities but still
            // add granted ones.
            return GameState.GetStateEffects().Any(state => state.LosesAllAbilities(this));
        }

        public List<Subtype> GetFinalSubtypes()
        {
            // Printed subtypes come first, then each effect's additions in effect order, skipping
            // any already in the list. Effects can only add here; nothing removes a printed
            // subtype.
            var subtypes = new List<Subtype>(Info.SubTypes);
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                List<Subtype> additional = state.GetAdditionalSubtypesModifier(this);
                if (additional != null)
                {
                    foreach (Subtype subtype in additional)
                    {
                        if (!subtypes.Contains(subtype))
                        {
                            subtypes.Add(subtype);
                        }
                    }
                }
            }
            return subtypes;
        }

        public int GetFinalStrength()
        {
            // Raises and lowers are summed separately, so a single effect that forbids lowering
            // cancels all negative modifiers but keeps the raises. E.g. printed 3 with +2 and -4
            // gives 1, or 5 if strength can't be lowered. A zero modifier lands in the lowered sum
            // harmlessly, and the result has no floor at 0, unlike the cost getters.
            int raised = 0;
            int lowered = 0;
            bool cannotBeLowered = false;
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                int modifier = state.GetStrengthModifier(this);
                if (modifier > 0)
                {
                    raised += modifier;
                }
                else
                {
                    lowered += modifier;
                }
                cannotBeLowered |= state.StrengthCannotBeLowered(this);
            }
            return Info.Strength + raised + (cannotBeLowered ? 0 : lowered);
        }

        public int GetFinalMemoryCost()
        {
            // Modifiers are summed and the total is floored at 0; e.g. cost 1 with a -2 modifier
            // gives 0.
            int cost = Info.MemoryCost;
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                cost += state.GetMemoryCostModifier(this);
            }
            return Math.Max(0, cost);
        }

        public bool CountMemoryCost()
        {
            // False as soon as any effect says this card's memory doesn't count; true when there
            // are no effects.
            return GameState.GetStateEffects().All(state => state.CountMemoryCost(this));
        }

        public int? GetFinalTrashCost()
        {
            // A card printed without a trash cost stays null, because effects can't give it one.
            // Otherwise modifiers are summed and floored at 0.
            if (Info.TrashCost == null)
            {
                return null;
            }

            int cost = Info.TrashCost.Value;
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                cost += state.GetTrashCostModifier(this);
            }
            return Math.Max(0, cost);
        }

        public int GetFinalAdvancementCost()
        {
            // Modifiers are summed and floored at 0, like the other costs.
            int cost = Info.AdvancementCost;
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                cost += state.GetAdvanceCostModifier(this);
            }
            return Math.Max(0, cost);
        }

        public bool GetFinalCanBeAdvanced()
        {
            // Agendas can always be advanced; other cards only while some effect explicitly allows
            // it.
            if (Info.Type == CardType.Agenda)
            {
                return true;
            }
            return GameState.GetStateEffects().Any(state => state.IsAdvancingExplicitlyAllowed(this));
        }

        public int GetFinalAgendaPoints()
        {
            // The scoring side is the owner of the score pile, so an agenda in the Runner's score
            // pile is judged for the Runner; outside score piles it is the printed side.
            PlayerSide scoringSide = Info.Side;
            if (Zone == CardInstanceZoneType.CorpScorePile)
            {
                scoringSide = PlayerSide.Corporation;
            }
            else if (Zone == CardInstanceZoneType.RunnerScorePile)
            {
                scoringSide = PlayerSide.Runner;
            }

            // Modifiers add up, but a set value replaces the total, and when several effects set
            // one, the last in effect order wins. E.g. printed 2 with a +1 modifier gives 3; add
            // an effect setting 0 and the result is 0.
            int points = Info.AgendaPoints;
            int? setValue = null;
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                points += state.GetAgendaPointModifier(this);
                int? value = state.GetAgendaPointSetValue(this, scoringSide);
                if (value != null)
                {
                    setValue = value;
                }
            }
            return setValue ?? points;
        }

        public int GetFinalInfluenceCost()
        {
            // The effect list is fetched once for both passes. Any zero-influence effect wins
            // outright; otherwise modifiers are added and the result is floored at 0.
            List<StateEffect> states = GameState.GetStateEffects();
            if (states.Any(state => state.CardCostsZeroInfluence(this)))
            {
                return 0;
            }

            int cost = Info.InfluenceCost;
            foreach (StateEffect state in states)
            {
                cost += state.GetInfluenceModifier(this);
            }
            return Math.Max(0, cost);
        }

        public List<Ability> GetFinalPaidAbilities()
        {
            // Losing all abilities removes only the printed ones. Abilities granted by effects are
            // added afterwards in effect order, and GetFinalTriggeredAbilities follows the same
            // pattern.
            var abilities = LosesAllAbilities() ? new List<Ability>() : new List<Ability>(CardRules.GetPrintedPaidAbilities());
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                List<Ability> granted = state.GetGrantedPaidAbilities(this);
                if (granted != null)
                {
                    abilities.AddRange(granted);
                }
            }
            return abilities;
        }

        public List<Ability> GetFinalTriggeredAbilities()
        {
            var abilities = LosesAllAbilities() ? new List<Ability>() : new List<Ability>(CardRules.GetTriggeredAbilities());
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                List<Ability> granted = state.GetGrantedTriggeredAbilities(this);
                if (granted != null)
                {
                    abilities.AddRange(granted);
                }
            }
            return abilities;
        }

        /// <summary>
        /// Granted subroutines before the card's own ones, then its printed and variable subroutines, then granted
        /// subroutines after them.  A card that loses all abilities loses its own subroutines unless the effect keeps
        /// printed subroutines.
        /// </summary>
        public List<Ability> GetFinalSubroutines()
        {
            // Only an effect that strips abilities and is not the keep-printed-subroutines kind
            // removes the card's own subroutines; prepended and added ones always stay. E.g. with
            // prepended [A], printed [B] and added [C] the order is A, B, C, and after losing all
            // abilities it is A, C.
            bool losesOwnSubroutines = GameState.GetStateEffects().Any(state =>
                state.LosesAllAbilities(this) && !(state is LoseAllAbilitiesExceptPrintedSubroutinesState));

            var subroutines = new List<Ability>(PrependedSubroutines);
            if (!losesOwnSubroutines)
            {
                subroutines.AddRange(CardRules.GetPrintedSubroutines());
                subroutines.AddRange(VariableSubroutines);
            }
            subroutines.AddRange(AddedSubroutines);
            return subroutines;
        }

        public List<string> GetFinalSubroutineTextList()
        {
            return GetFinalSubroutines().Select(subroutine => subroutine.DescriptionString).ToList();
        }

        public void GrantSubroutine_Before(Ability subroutine)
        {
            // Inserting at the front puts the latest grant before earlier ones.
            PrependedSubroutines.Insert(0, subroutine);
        }

        public void GrantSubroutine_New(Ability subroutine)
        {
            AddedSubroutines.Add(subroutine);
        }

        #endregion

        #region Rules checks

        public bool CanPlay()
        {
            // The conditions see invocation data with this card as source. The result is true only
            // if every play-or-install condition of the current face passes, and true when there
            // are none.
            var data = new AbilityInvocationData(GameState, TimingEngine)
            {
                SourceCard = this,
            };
            return CardRules.GetPlayOrInstallConditions().All(condition => condition(data));
        }

        public bool CanBypass()
        {
            return !GameState.GetStateEffects().Any(state => state.ProhibitBypass(this));
        }

        public bool CanBeForfeited()
        {
            return !GameState.GetStateEffects().Any(state => state.CannotForfeit(this));
        }

        public bool CanInstallCardToThisServer(AvailableAction proposedAction, Server server)
        {
            // The action's own prohibited servers are checked first, then every effect's install
            // prohibition for this card and server.
            if (proposedAction.ProhibitedServers != null && proposedAction.ProhibitedServers.Contains(server))
            {
                return false;
            }
            return CanInstallCardToThisServer_Unimplemented(server);
        }

        public bool CanInstallCardToThisServer_Unimplemented(Server server)
        {
            return !GameState.GetStateEffects().Any(state => state.ProhibitInstallToServer(this, server));
        }

        /// <summary>
        /// Whether the credits hosted on this card can pay for the given expenditure
        /// </summary>
        public bool CanPayForExpenditure(SpendingType type, CardInstance target, Ability ability = null)
        {
            // Only effects owned by this card are consulted. Each can accept by spending type
            // alone, by type plus target (when a target is given), or by type plus ability (when
            // one is given). The first acceptance returns true; otherwise the result is false.
            foreach (StateEffect state in GameState.GetStateEffects())
            {
                if (state.Owner != this)
                {
                    continue;
                }

                if (state.CanPayForExpenditure_TypeOnly(type))
                {
                    return true;
                }
                if (target != null && state.CanPayForExpenditure_Card(type, target, ability))
                {
                    return true;
                }
                if (ability != null && state.CanPayForExpenditure_Ability(type, ability))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Local data

        public void StoreLocalData(string variableName, object data, RulesScope duration = RulesScope.None)
        {
            // Overwrites any value and scope already stored under the name. Values left at the
            // default scope None are removed only by RemoveScopedLocalData(None).
            mLocalData[variableName] = data;
            mLocalDataScopes[variableName] = duration;
        }

        public bool HasLocalData(string variableName)
        {
            return mLocalData.ContainsKey(variableName);
        }

        public T RetrieveLocalData<T>(string variableName)
        {
            // Throws KeyNotFoundException for a missing name and InvalidCastException when the
            // value isn't a T. The OrDefault variant returns default(T) for a missing name but
            // still casts a stored value.
            return (T)mLocalData[variableName];
        }

        public T RetrieveLocalDataOrDefault<T>(string variableName)
        {
            if (mLocalData.TryGetValue(variableName, out object data))
            {
                return (T)data;
            }
            return default(T);
        }

        public void RemoveScopedLocalData(RulesScope scope)
        {
            // Names are collected into a list first, because the dictionaries can't be changed
            // while one of them is being enumerated.
            List<string> expired = mLocalDataScopes.Where(kvp => kvp.Value == scope).Select(kvp => kvp.Key).ToList();
            foreach (string variableName in expired)
            {
                mLocalData.Remove(variableName);
                mLocalDataScopes.Remove(variableName);
            }
        }

        #endregion
    }
}
