/*
 * Turns game occurrences into readable log lines and queues them as GameLogEvent records until the
 * engine collects them. Each public method builds a message and hands it to a few private helpers.
 * Those helpers all end in one EnqueueGameLogEvent overload that fills in the source player, the
 * visible-to player, the category and the verbosity. Most events are visible to both sides.
 * Install trashes and looked-at cards are split into separate events per side, so hidden titles
 * reach only the player allowed to see them. RetrieveQueuedLogEvents drains the queue in one
 * batch.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Netrunner.Protocol;

namespace Netrunner.Engine
{
    public class PlayerLog
    {
        /// <summary>
        /// Swaps in a fresh list rather than clearing the old one, so the returned list belongs to
        /// the caller and later enqueues never change it. With nothing queued the result is an
        /// empty list, never null, because the field only ever holds newly created lists.
        /// </summary>
        public List<GameLogEvent> RetrieveQueuedLogEvents()
        {
            var retVal = mQueuedGameLogEvents;
            mQueuedGameLogEvents = new List<GameLogEvent>();
            return retVal;
        }

        public void BasicDraw(PlayerSide side)
        {
            // The click symbol prefix marks an action paid with a click, and the side enum's
            // string form names the actor.
            PlayerAction(side, string.Format("{0}{1} uses basic action to draw a card", Strings.ClickSymbol, side));
        }

        public void BasicCredit(PlayerSide side)
        {
            PlayerAction(side, string.Format("{0}{1} uses basic action to gain 1{2}", Strings.ClickSymbol, side, Strings.CreditSymbol));
        }

        /// <summary>
        /// When isResolutionTimeAction is true, the click prefix is dropped and effectSourceCard's
        /// title is named as the source, so effectSourceCard must be non-null then. When it is
        /// false, that argument is never read and may be null.
        /// </summary>
        public void BasicInstall_Ice(bool isResolutionTimeAction, Server server, int creditCost, List<CardInstance> pendingTrashes, CardInstance effectSourceCard)
        {
            var timeSymbol = isResolutionTimeAction ? "" : Strings.ClickSymbol;
            var source = isResolutionTimeAction ? effectSourceCard.Info.Title : "Basic";
            var creditString = creditCost.ToString();

            // The two-argument overload gives this line category Unknown and makes it visible to
            // both players.
            EnqueueGameLogEvent(PlayerSide.Corporation, string.Format("{0}Corp installs ice protecting {1} for {2}{3} ({4})", timeSymbol, server, creditString, Strings.CreditSymbol, source));

            // For each card trashed by this install, the title goes to both players only if the
            // Runner can see the card. Otherwise the Corporation gets the real title and the
            // Runner gets a generic line, so one hidden trash yields two events.
            foreach (var trashedCard in pendingTrashes)
            {
                if (trashedCard.CanBeSeenByPlayer(PlayerSide.Runner))
                {
                    EnqueueGameLogEvent("...trashing " + trashedCard.Info.Title, PlayerSide.Corporation, PlayerSide.Both, GameLogEvent.EventCategory.PlayerAction);
                }
                else
                {
                    EnqueueGameLogEvent("...trashing " + trashedCard.Info.Title, PlayerSide.Corporation, PlayerSide.Corporation, GameLogEvent.EventCategory.PlayerAction);
                    EnqueueGameLogEvent("...trashing unrezzed ice", PlayerSide.Corporation, PlayerSide.Runner, GameLogEvent.EventCategory.PlayerAction);
                }
            }
        }

        public void BasicInstall_Root(bool isResolutionTimeAction, Server server, List<CardInstance> pendingTrashes, CardInstance effectSourceCard)
        {
            var timeSymbol = isResolutionTimeAction ? "" : Strings.ClickSymbol;
            var source = isResolutionTimeAction ? effectSourceCard.Info.Title : "Basic";

            // Same source and prefix rules as the ice install, but no credit cost is logged for a
            // root install.
            EnqueueGameLogEvent(PlayerSide.Corporation, string.Format("{0}Corp installs card in {1} ({2})", timeSymbol, server, source));

            foreach (var trashedCard in pendingTrashes)
            {
                if (trashedCard.CanBeSeenByPlayer(PlayerSide.Runner))
                {
                    EnqueueGameLogEvent("...trashing " + trashedCard.Info.Title, PlayerSide.Corporation, PlayerSide.Both, GameLogEvent.EventCategory.PlayerAction);
                }
                else
                {
                    EnqueueGameLogEvent("...trashing " + trashedCard.Info.Title, PlayerSide.Corporation, PlayerSide.Corporation, GameLogEvent.EventCategory.PlayerAction);
                    EnqueueGameLogEvent("...trashing unrezzed card", PlayerSide.Corporation, PlayerSide.Runner, GameLogEvent.EventCategory.PlayerAction);
                }
            }
        }

        /// <summary>
        /// Runner installs have no hidden branch. Every pending trash is logged by title and
        /// visible to both players.
        /// </summary>
        public void BasicInstall_Runner(CardInstance card, bool isResolutionTimeAction, int creditCost, List<CardInstance> pendingTrashes, CardInstance effectSourceCard)
        {
            var timeSymbol = isResolutionTimeAction ? "" : Strings.ClickSymbol;
            var creditString = creditCost.ToString();
            var source = isResolutionTimeAction ? effectSourceCard.Info.Title : "Basic";

            EnqueueGameLogEvent(PlayerSide.Runner, timeSymbol + "Runner installs " + card.Info.Title + " for " + creditString + Strings.CreditSymbol + " (" + source + ")");

            foreach (var trashedCard in pendingTrashes)
            {
                EnqueueGameLogEvent("...trashing " + trashedCard.Info.Title, PlayerSide.Runner, PlayerSide.Both, GameLogEvent.EventCategory.PlayerAction);
            }
        }

        public void BasicRun()
        {
        }

        public void BasicPurge()
        {
            // Three click symbols, one per click this purge action costs.
            CorpAction(Strings.ClickSymbol + Strings.ClickSymbol + Strings.ClickSymbol + "Corporation uses basic action to purge virus counters");
        }

        public void BasicAdvance(CardInstance card)
        {
            // Uses GetAnonymizedName instead of Info.Title, unlike the other messages here, even
            // though the event is visible to both players.
            CorpAction(Strings.ClickSymbol + "Corporation uses basic action to advance " + card.GetAnonymizedName());
        }

        public void BasicLoseTag()
        {
            RunnerAction(Strings.ClickSymbol + "Runner uses basic action to lose a tag");
        }

        public void BasicTrashResource(CardInstance card)
        {
            CorpAction(Strings.ClickSymbol + "Corporation uses basic action to trash " + card.Info.Title);
        }

        public void PlayEventOp(PlayerSide side, CardInstance card)
        {
            PlayerAction(side, string.Format("{0} plays {1}", side, card.Info.Title));
        }

        public void PassPriority()
        {
        }

        public void PassReaction()
        {
        }

        public void PassInterrupt()
        {
        }

        /// <summary>
        /// KnownCard and NextHQ both print the accessed card's title. NextRnD prints none, so
        /// cardToAccess is not read on that path. Any other choice goes to Asserts.Unreachable and
        /// no event is enqueued.
        /// </summary>
        public void ChooseNextAccess(NextAccessChoiceType choiceType, CardInstance cardToAccess)
        {
            if (choiceType == NextAccessChoiceType.KnownCard)
            {
                RunnerAction("Runner accesses " + cardToAccess.Info.Title);
            }
            else if (choiceType == NextAccessChoiceType.NextHQ)  //select the next random card
            {
                RunnerAction("Runner accesses random card from HQ: " + cardToAccess.Info.Title);
            }
            else if (choiceType == NextAccessChoiceType.NextRnD)
            {
                RunnerAction("Runner accesses next card from R&D");
            }
            else
            {
                Asserts.Unreachable();
            }
        }

        public void AccessReturn()
        {
            RunnerAction("Runner does nothing with accessed card");
        }

        public void BasicAccessTrash(CardInstance card)
        {
            RunnerAction("Runner trashes " + card.Info.Title + " with basic access action");
        }

        public void BoostTrace(PlayerSide side, int amount)
        {
            // The amount is the boost just paid, formatted as a plain number.
            PlayerAction(side, string.Format("{0} boosts trace by {1}", side, amount));
        }

        public void ActivateAbility(PlayerSide side, CardInstance card)
        {
            PlayerAction(side, string.Format("{0} uses paid ability of {1}", side, card.Info.Title));
        }

        public void ChooseTrigger()
        {
        }

        /// <summary>
        /// The Corporation's line omits the card title, while the Runner's line includes it. A side
        /// that is neither goes to Asserts.Unreachable and logs nothing.
        /// </summary>
        public void TrashForEndOfTurn(PlayerSide side, CardInstance card)
        {
            if (side == PlayerSide.Corporation)
            {
                CorpAction("Corporation trashes card for end of turn");
            }
            else if (side == PlayerSide.Runner)
            {
                RunnerAction("Runner trashes " + card.Info.Title + " for end of turn");
            }
            else
            {
                Asserts.Unreachable();
            }
        }

        public void JackOut()
        {
            RunnerAction("Runner jacks out");
        }

        public void ContinueRun()
        {
            RunnerAction("Runner continues the run");
        }

        public void RezCard()
        {
        }

        public void ScoreCard(CardInstance card)
        {
            CorpAction("Corp scores " + card.Info.Title);
        }

        /// <summary>
        /// Only effects with a source card produce an entry. A sourceless effect is passed through
        /// without logging. The message uses category Unknown through the two-argument overload.
        /// </summary>
        public void GainCredits(PlayerSide side, int amount, RulesEffect effectSource)
        {
            Asserts.NotNull(effectSource.Source);

            if (effectSource.Source != null)
            {
                EnqueueGameLogEvent(side, string.Format("{0} gains {1}{2} from {3}", side, amount, Strings.CreditSymbol, effectSource.Source.Info.Title));
            }
        }

        public void TakeCreditsFromCard(PlayerSide side, int amount, CardInstance sourceCard, RulesEffect effectSource)
        {
            // Names sourceCard, the card the credits came from, not effectSource.
            EnqueueGameLogEvent(side, string.Format("{0} takes {1}{2} from {3}", side, amount, Strings.CreditSymbol, sourceCard.Info.Title));
        }

        public void CreditsLost(PlayerSide side, int amount, LoseCreditsEffect effectSource)
        {
            // Reads effectSource.Source.Info.Title, so the effect must carry a source card.
            PlayerEffect(side, string.Format("{0} loses {1}{2} from {3}", side, amount, Strings.CreditSymbol, effectSource.Source.Info.Title));
        }

        public void Damage(int actualAmount, DamageType type, DamageEffect damageEffect)
        {
            // The Runner is always both the subject and the source player, and the damage type
            // prints through its enum name.
            EnqueueGameLogEvent(string.Format("Runner takes {0} {1} Damage", actualAmount, type),
                PlayerSide.Runner,
                PlayerSide.Both,
                GameLogEvent.EventCategory.Effect);
        }

        public void TrashCardsForDamage(List<CardInstance> cards, DamageType type)
        {
            // One event per trashed card, so an empty list logs nothing.
            foreach (var card in cards)
            {
                EnqueueGameLogEvent(string.Format("Runner trashed {0} for {1} Damage", card.Info.Title, type),
                PlayerSide.Runner,
                PlayerSide.Both,
                GameLogEvent.EventCategory.Effect);
            }
        }

        public void RunStarts(Server server)
        {
            // The server appears through its string form, as in the install messages.
            RunnerAction(string.Format("Runner starts run on {0}", server));
        }

        public void SubroutineBroken()
        {
        }

        public void JackOutEffect()
        {
        }

        public void ReplaceBreach()
        {

        }

        public void CardRezzed(CardInstance card)
        {
            CorpAction("Corp rezzes " + card.Info.Title);
        }

        public void CardDerezzed(CardInstance card, DerezEffect sourceEffect)
        {
            // The message names the derezzing effect's source card, so sourceEffect.Source must be
            // non-null.
            CorpEffect(card.Info.Title + " is derezzed by " + sourceEffect.Source.Info.Title);
        }

        public void RunEndedByEffect(EndTheRunEffect sourceEffect)
        {
            RunnerEffect("Run is ended by " + sourceEffect.Source.Info.Title);
        }

        public void TagsGained(int amount, TagsEffect sourceEffect)
        {
            // Chooses singular or plural, for example 1 gives "1 tag" and 2 gives "2 tags"; 0 is
            // also plural.
            var tagText = amount == 1 ? "tag" : "tags";
            var message = string.Format("Runner takes {0} {1} from {2}", amount, tagText, sourceEffect.Source.Info.Title);

            RunnerEffect(message);
        }

        public void TagsLost(int amount, RemoveTagEffect sourceEffect)
        {
            // Removals whose ability type is Basic produce no entry here. BasicLoseTag has its own
            // action message for that case.
            if (!sourceEffect.IsFromBasicAbility())
            {
                var tagText = amount == 1 ? "tag" : "tags";
                var message = string.Format("Runner loses {0} {1} from {2}", amount, tagText, sourceEffect.Source.Info.Title);

                RunnerEffect(message);
            }
        }

        public void BadPublicityGained(int amount, BadPublicityEffect sourceEffect)
        {
            var message = string.Format("Corp gains {0} Bad Publicity from {1}", amount, sourceEffect.Source.Info.Title);

            CorpEffect(message);
        }

        public void BadPublicityLost(int amount, LoseBadPublicityEffect sourceEffect)
        {
            var message = string.Format("Corp loses {0} Bad Publicity from {1}", amount, sourceEffect.Source.Info.Title);

            CorpEffect(message);
        }

        public void CardExposed(PlayerSide side, CardInstance card, ExposeEffect exposeEffect)
        {
            // The exposing side is the source player and the card is shown to both players.
            EnqueueGameLogEvent(string.Format("{0} exposes {1}", side, card.Info.Title), side, PlayerSide.Both, GameLogEvent.EventCategory.Effect);
        }

        public void CardRevealed(PlayerSide instigator, CardInstance card, RevealEffect revealEffect)
        {
            EnqueueGameLogEvent(string.Format("{0} reveals {1}", instigator, card.Info.Title), instigator, PlayerSide.Both, GameLogEvent.EventCategory.Effect);
        }

        public void CardsLookedAt(PlayerSide instigator, List<CardInstance> cards, LookAtCardEffect revealEffect)
        {
            // The titles are joined with commas and no spaces, for example two cards become "A,B".
            var cardString = string.Join(",", cards.Select(c => c.Info.Title));
            // The instigator sees the titles, while the opponent, taken from GetOpponent, only
            // sees a count. For two cards, the Runner would see "Runner looks at A,B" and the
            // Corporation "Runner looks at 2 cards". An empty list still logs "0 cards".
            EnqueueGameLogEvent(string.Format("{0} looks at {1}", instigator, cardString), instigator, instigator, GameLogEvent.EventCategory.Effect);
            EnqueueGameLogEvent(string.Format("{0} looks at {1} cards", instigator, cards.Count), instigator, instigator.GetOpponent(), GameLogEvent.EventCategory.Effect);
        }

        public void TokensMoved()
        {
        }

        public void ClicksGained(PlayerSide side, int amount, GainClicksEffect sourceEffect)
        {
            // Same singular and plural rule as tags: only an amount of exactly 1 is singular.
            var clickText = amount == 1 ? "click" : "clicks";
            var message = string.Format("{0} gains {1} {2} from {3}", side, amount, clickText, sourceEffect.Source.Info.Title);
            PlayerEffect(side, message);
        }

        public void ClicksLost(PlayerSide side, int amount, LoseClicksEffect sourceEffect)
        {
            var clickText = amount == 1 ? "click" : "clicks";
            var message = string.Format("{0} loses {1} {2} from {3}", side, amount, clickText, sourceEffect.Source.Info.Title);
            PlayerEffect(side, message);
        }

        public void IceBypassed(CardInstance ice, BypassEffect sourceEffect)
        {
            // Both the bypassed ice and the bypassing source card are named, so
            // sourceEffect.Source must be non-null.
            RunnerEffect("Runner bypasses " + ice.Info.Title + " with " +  sourceEffect.Source.Info.Title);
        }

        internal void MarkIdentified(PlayerSide instigator, Server markedServer, IdentifyMarkEffect identifyMarkEffect)
        {
            EnqueueGameLogEvent(string.Format("Mark identified: {0} (from {1})", markedServer, identifyMarkEffect.Source), instigator, PlayerSide.Both, GameLogEvent.EventCategory.Effect);
        }

        public void AgendaStolen(CardInstance card, MoveCardsEffect sourceEffect)
        {
            // A stolen agenda with no source effect card is logged as a plain Runner action. With
            // a source card, it becomes an Effect event naming that card, for example "Runner
            // steals X with Y".
            if (sourceEffect.Source == null)  //this should be normal
            {
                //Runner steals Personality Profiles
                RunnerAction("Runner steals " + card.Info.Title);
            }
            else  //but sometimes we have reasons
            {
                //Runner steals Personality Profiles with Account Siphon
                EnqueueGameLogEvent("Runner steals " + card.Info.Title + " with " + sourceEffect.Source.Info.Title, PlayerSide.Runner, PlayerSide.Both, GameLogEvent.EventCategory.Effect);
            }
        }

        public void ForcedActivation()
        {
        }

        public void AbilityGranted()
        {

        }

        public void AbilityRemoved()
        {

        }

        public void SubroutineGranted()
        {

        }

        public void SubroutineRemoved()
        {

        }

        public void ForcedEncounter()
        {
        }

        public void NestedEncoutner()
        {

        }

        public void TraceStart(CardInstance traceCard, int baseTrace)
        {
            // Logs the base trace strength at initiation. Boosts are reported later by BoostTrace
            // and TraceResult.
            CorpEffect(string.Format("Trace (strength {0}) initiated from {1}", baseTrace, traceCard.Info.Title));
        }

        public void TraceResult(bool success, int baseTrace, int baseLink, int corpBoost, int runnerBoost)
        {
            // Success is decided by the caller, and this only picks which comparison symbol to
            // print. For base 3, Corporation boost 2, link 1 and Runner boost 3, success prints
            // "(3+2 > 1+3)".
            if (success)
            {
                CorpEffect(string.Format("Trace successed ({0}+{1} > {2}+{3})", baseTrace, corpBoost, baseLink, runnerBoost));
            }
            else
            {
                CorpEffect(string.Format("Trace failed ({0}+{1} <= {2}+{3})", baseTrace, corpBoost, baseLink, runnerBoost));
            }
        }

        public void CardsDrawn(PlayerSide side, int amount, RulesEffect sourceEffect)
        {
            // A draw whose activation has no ability is logged as the mandatory draw and the
            // method returns early. sourceEffect.AbilitySource itself must be non-null for this
            // check.
            if (sourceEffect.AbilitySource.Ability == null)
            {
                EnqueueGameLogEvent("Corporation draws mandatory card", side, PlayerSide.Both, GameLogEvent.EventCategory.Effect);
                return;
            }

            // Basic-ability draws are skipped here because BasicDraw logs them as an action. Other
            // draws name the effect's source card with singular or plural wording.
            if (!sourceEffect.IsFromBasicAbility())
            {
                var cardText = amount == 1 ? "card" : "cards";
                var message = string.Format("{0} draws {1} {2} from {3}", side, amount, cardText, sourceEffect.Source.Info.Title);
                EnqueueGameLogEvent(message, side, PlayerSide.Both, GameLogEvent.EventCategory.Effect);
            }
        }

        public void CardsSwapped()
        {
        }

        public void CardsReordered()
        {
        }

        public void CardWishedFor()
        {
        }

        public void TargetsChosen()
        {
        }

        public void ServerChosen()
        {
        }

        public void SubroutineChosen()
        {
        }

        public void NumberChoisen()
        {
        }

        public void SimpleOptionsChosen()
        {
        }

        public void CardNamed()
        {
        }

        public void TypeNamed()
        {
        }

        public void PreventEffectChosen()
        {
        }

        public void CreditSourceChosen()
        {
        }

        public void XChosen()
        {
        }

        public void NestedCostAccepted()
        {
        }

        public void NestedCostDeclined()
        {
        }

        public void ModesChosen()
        {
        }

        public void OptionalEffectUsed()
        {
        }

        public void CardsOrdered()
        {
        }

        public void GroupCards()
        {
        }

        public void UnspecifiedDecisionResponse(DecisionRequest currentDecision, DecisionResponse response, AbilityActivation abilityActivation)
        {
            string name;
            // Falls back to "???" when the activation has no source card. abilityActivation itself
            // must be non-null.
            if (abilityActivation.Data.SourceCard != null)
            {
                name = abilityActivation.Data.SourceCard.Info.Title;
            }
            else
            {
                name = "???";
            }

            // The deciding player is both the actor named in the text and the source of the event.
            PlayerAction(currentDecision.DecidingPlayer, string.Format("{0} makes a decision for {1}", currentDecision.DecidingPlayer, name));
        }

        public void RunEndedByServerDestruction()
        {
            RunnerEffect("Run ends because target server no longer exists");
        }

        public void PhaseChanged()
        {
        }

        public void MandatoryDraw()
        {
        }

        public void EncounterBegin()
        {
        }

        public void EncounterEnd()
        {
        }

        public void BreachBegin()
        {
        }

        public void BreachEnd()
        {
        }

        public void RunEndsNaturally()
        {
        }

        public void CardTrashedByRules()
        {
        }

        public void SubroutineFired()
        {
        }

        public void RecurringCreditsRefilled()
        {
        }

        public void BadPublicityCreditsGained()
        {
        }

        public void ConditionalAbilityTriggered()
        {
        }

        //*** Pendings Triggers can fizzle when their source event is revealed to be invalid ***
        public void PendingTriggerFizzles()
        {
        }

        public void EffectExpires()
        {
        }

        public void TurnStart(PlayerSide side, int turnNumber)
        {
            // Turn boundaries use category Unknown and name the turn number, for example "Start of
            // Runner Turn 3".
            EnqueueGameLogEvent(string.Format("Start of {0} Turn {1}", side, turnNumber), side, PlayerSide.Both, GameLogEvent.EventCategory.Unknown);
        }

        public void TurnEnd(PlayerSide side, int turnNumber)
        {
            EnqueueGameLogEvent(string.Format("End of {0} Turn {1}", side, turnNumber), side, PlayerSide.Both, GameLogEvent.EventCategory.Unknown);
        }

        public void GameEnd(PlayerSide winningPlayer, MatchEndReason reason)
        {
            // The winner is recorded as the source player, and the reason prints through its enum
            // name.
            EnqueueGameLogEvent(string.Format("{0} wins ({1})", winningPlayer, reason), winningPlayer, PlayerSide.Both, GameLogEvent.EventCategory.Rules);
        }

        public void CustomNotification(PlayerSide side, string notificationString)
        {
            // The caller's text is logged verbatim under the ResolutionChoice category.
            EnqueueGameLogEvent(notificationString, side, PlayerSide.Both, GameLogEvent.EventCategory.ResolutionChoice);
        }

        public void Wish(PlayerSide side)
        {
            // Tagged as DevTool so it can be told apart from real play.
            EnqueueGameLogEvent(string.Format("DEVELOPER: {0} wishes", side), side, PlayerSide.Both, GameLogEvent.EventCategory.DevTool);
        }

        /// <summary>
        /// The Action and Effect helper pairs differ only in category. All of them make the event
        /// visible to both players.
        /// </summary>
        private void PlayerAction(PlayerSide side, string msg)
        {
            EnqueueGameLogEvent(msg, side, PlayerSide.Both, GameLogEvent.EventCategory.PlayerAction);
        }

        private void CorpAction(string msg)
        {
            PlayerAction(PlayerSide.Corporation, msg);
        }

        private void RunnerAction(string msg)
        {
            PlayerAction(PlayerSide.Runner, msg);
        }

        private void PlayerEffect(PlayerSide side, string msg)
        {
            EnqueueGameLogEvent(msg, side, PlayerSide.Both, GameLogEvent.EventCategory.Effect);
        }

        private void CorpEffect(string msg)
        {
            PlayerEffect(PlayerSide.Corporation, msg);
        }

        private void RunnerEffect(string msg)
        {
            PlayerEffect(PlayerSide.Runner, msg);
        }

        /// <summary>
        /// Shorthand used by the install and credit messages, giving category Unknown and full
        /// visibility.
        /// </summary>
        private void EnqueueGameLogEvent(PlayerSide side, string text)
        {
            EnqueueGameLogEvent(text, side, PlayerSide.Both, GameLogEvent.EventCategory.Unknown);
        }

        /// <summary>
        /// The only method that adds to the queue. No caller in this class passes a verbosity, so
        /// every event gets Standard.
        /// </summary>
        private void EnqueueGameLogEvent(string text, PlayerSide sourcePlayer, PlayerSide visibleToPlayer, GameLogEvent.EventCategory category, GameLogEvent.EventVerbosity verbosity = GameLogEvent.EventVerbosity.Standard)
        {
            mQueuedGameLogEvents.Add(new GameLogEvent()
            {
                Text = text,
                SourcePlayer = sourcePlayer,
                VisibleToPlayer = visibleToPlayer,
                Category = category, 
                Verbosity = verbosity
            });
        }

        /// <summary>
        /// Pending events since the last RetrieveQueuedLogEvents call, in the order they were
        /// logged.
        /// </summary>
        private List<GameLogEvent> mQueuedGameLogEvents = new List<GameLogEvent>();
    }
}
