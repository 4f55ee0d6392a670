/*
 * Hortum is an advanceable ice whose behaviour changes at 3 advancement tokens: AI breakers can no
 * longer break it, and both subroutines upgrade. SteveCambridgeMasterGrifter lets the Runner pick
 * two heap cards after a successful HQ run. The Corp then chooses which one is removed from the
 * game, and the other goes to the grip. Egret attaches to rezzed ice and gives its host the
 * sentry, code gate and barrier subtypes.
 */
using System.Linq;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using System;

    namespace Netrunner.Cards.TerminalDirective {

    public class Hortum : CardRules
    {
        public override void OnInstantiate()
        {
            // Every Hortum effect below depends on advancement tokens, so the ice must be
            // advanceable.
            StaticAbility_CanBeAdvanced();
            
            // A break is blocked only when all three conditions hold: this ice has 3 or more
            // advancement tokens, the breaking card has the AI subtype, and the subroutine belongs
            // to this Hortum.
            AddStaticAbility(card =>
                new ProhibitSubroutineBreakState(pData => 
                    pData.CardSource.AdvancementTokens >= 3 &&
                    pData.CardWithBreakingAbility.GetFinalSubtypes().Contains(Subtype.AI) &&
                    pData.IceWithSubroutine == pData.CardSource
                )
            );
            
            // Token counts are read when each subroutine resolves; for example, 2 tokens give 1
            // credit and 3 give 4. In the second subroutine, Goto sends fewer than 3 tokens to the
            // plain end-the-run path. With 3 or more, it takes the path that searches R&D for up
            // to 2 cards, accepting any card, adds them to HQ and ends the run.
            AddSubroutineAbility(
                    "Gain 1{credit}. If there are 3 or more hosted advancement counters, instead gain 4{credit}."
                )
                .Instruction()
                .Effects(data =>
                    data.SourceCard.AdvancementTokens >= 3
                        ? new GainCreditsEffect(PlayerSide.Corporation, 4)
                        : new GainCreditsEffect(PlayerSide.Corporation, 1)
                );
            
            // Tutor-and-add-to-HQ subroutine
            AddSubroutineAbility(
                    "End the run. If there are 3 or more hosted advancement counters, instead search R&D for up " +
                    "to 2 cards. Add those cards to HQ, then end the run."
                )
                .Instruction()
                .Goto(data => data.SourceCard.AdvancementTokens >= 3 ? "tutor_and_etr" : "etr")
                .Instruction_EndTheRun()
                .Label("etr")
                .Goto(data => "end")
                .Instruction_SearchDeck(2, (_, _) => true)
                .Label("tutor_and_etr")
                .Instruction_AddSearchedCardsToHand()
                .Instruction_EndTheRun();
        }
    }

    public class SteveCambridgeMasterGrifter : CardRules
    {
        public override void OnInstantiate()
        {
            // This fires on a successful run on HQ only when TurnHistory.SuccessfulHQRun() reports
            // false. The Runner may pick exactly 2 heap cards, and the Corp then picks one of
            // their titles. Choice 0 removes the first pick from the game and sends the second to
            // the grip; any other choice does the reverse.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(data => data.GameState.CurrentServer is HQ && !data.GameState.TurnHistory.SuccessfulHQRun())
                .Instruction().Optional()
                .Targets(data => new TargetDefinition{ChoosingPlayer = PlayerSide.Runner, Min = 2, Max = 2, ValidTargets = data.GameState.Heap})
                .Choice(data =>
                    new SelectSimpleOptionRequest()
                    {
                        DecidingPlayer = PlayerSide.Corporation,
                        Minimum = 1,
                        Maximum = 1,
                        Options = new(){data.GetTargetList()[0].Info.Title, data.GetTargetList()[1].Info.Title},
                        EnabledOptions = new(){true, true}
                    }
                )
                .Effects(data => data.GetSimpleOptionChoice() == 0
                    ? new RulesEffect[]
                    {
                        MoveCardsEffect.CreateRemoveFromGame(data.GetTargetList()[0]),
                        new MoveCardsEffect(data.GetTargetList()[1], CardInstanceZoneType.Grip)
                    }
                    : new RulesEffect[]
                    {
                        MoveCardsEffect.CreateRemoveFromGame(data.GetTargetList()[1]),
                        new MoveCardsEffect(data.GetTargetList()[0], CardInstanceZoneType.Grip)
                    }
                );
        }
    }

    public class Egret : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            // The host must be ice that is already rezzed.
            return target.Info.Type == CardType.ICE && target.IsRezzed;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            
            // The state returns an empty list for any card other than the host, so only the host
            // gains the three subtypes.
            AddStaticAbility(card => new ModifyCardSubtypeState(
                pData => 
                {
                    // if this card is hosted on the card being modified, make that card be sentry + code gate + barrier
                    if (pData.CardSource.HostParent != pData.CardToModify) return new List<Subtype>();
                    return new List<Subtype>{ Subtype.Sentry, Subtype.CodeGate, Subtype.Barrier };
                }, card
            ));
        }
    }
}
