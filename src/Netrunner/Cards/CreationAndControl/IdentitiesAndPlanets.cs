/*
 * Defines identity cards. Static state effects adjust the Corporation's maximum hand size, deck
 * legality and program influence. Triggered abilities react to cards installed from the heap, to
 * the moment before the first Corporation turn, and to ice encounters. NEXT Design counts its own
 * earlier installs in the turn history to cap how many ice it offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.CreationAndControl
{
    public class CerebralImagingInfiniteFrontiers : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new CerebralImagingInfiniteFrontiersState());
        }
        public class CerebralImagingInfiniteFrontiersState : StateEffect
        {
            public override int GetMaxHandSizeModifier(PlayerSide side)
            {
                // The Corporation's hand size shifts by its credits minus 5: 8 credits gives +3
                // and 2 credits gives -3. The Runner side is unchanged.
                return side == PlayerSide.Corporation ? Owner.GameState.CorpCredits - 5 : 0;
            }
        }
    }

    public class CustomBioticsEngineeredforSuccess : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new CustomBioticsEngineeredForSuccessState());
        }
        public class CustomBioticsEngineeredForSuccessState : StateEffect
        {
            public override bool IsDeckLegal(PlayerSide playerside)
            {
                // Scans only the R&D deck and reports illegal at the first Jinteki card; the
                // Runner side is always legal here.
                if (playerside == PlayerSide.Corporation)
                {
                    foreach (var card in GameState.RnD.Deck)
                    {
                        //jinteki cards may not be included in the deck
                        if (card.Info.Faction == Faction.Jinteki)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }

    public class ExileStreethawk : CardRules
    {
        public override void OnInstantiate()
        {
            // Fires only when the newly installed card's previous zone was the heap; the runner
            // then draws 1 card.
            AddTriggeredAbility(EventTrigger.OnOtherInstalled)
            .TriggerCondition(data => data.TriggerParameters.SubjectCard.LastZone == CardInstanceZoneType.Heap)
            .Instruction()
            .Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1));
        }
    }

    public class NEXTDesignGuardingtheNet : CardRules
    {
        public override void OnInstantiate()
        {
            // The optional ability repeats the "install" step until a pass, then draws up to 5
            // cards in HQ. With 2 cards in hand it draws 3; with 6, Math.Max keeps the count at 0.
            AddTriggeredAbility(EventTrigger.OnBeforeFirstCorpTurn)
            .Optional()
            .Instruction().Label("install")
            .ResolutionTimeActions(GuardTheNet)
            .OnRta((data, actionTaken) => { data.Store("done", actionTaken.Type == PlayerActionType.PassPriority); })
            .Goto(data => data.Retrieve<bool>("done") ? "draw" : "install")
            .Instruction().Label("draw")
            .Effects(data => new DrawCardsEffect(PlayerSide.Corporation, Math.Max(0, 5 - data.GameState.HQ.Hand.Count)));
        }

        /// <summary>
        /// Installs made by this exact ability instance are found by reference equality on the
        /// activation source. While there are fewer than 3, each ice in HQ is offered with every
        /// server that already has ice prohibited; after that only the pass remains.
        /// </summary>
        AvailableAction[] GuardTheNet(AbilityInvocationData data)
        {
            var iceInHand = data.GameState.HQ.Hand.Where(card => card.IsIce);
            //installs already made through this ability
            var installs = data.GameState.TurnHistory
                            .OfType<InstallRecord>()
                            .Where(r => ReferenceEquals(r.AbilityActivationSource.Ability, data.SourceAbility));

            IEnumerable<AvailableAction> actions = new List<AvailableAction>();
            if (installs.Count() < 3)
            {
                //ice may only go on servers without ice
                actions = iceInHand.Select(card => new AvailableAction
                {
                    Type = PlayerActionType.InstallCorp,
                    Card1 = card,
                    ProhibitedServers = data.GameState.Servers.Where(s => s.Ice.Any()).ToList()
                });
            }

            return actions
                    .Append(new AvailableAction { Type = PlayerActionType.PassPriority })
                    .ToArray();
        }
    }

    public class RielleKitPeddlerTranshuman : CardRules
    {
        public override void OnInstantiate()
        {
            // Fires on an encounter only while the turn history holds no IceEncounteredRecord. It
            // creates a run-scoped subtype state built with the encountered ice, whose delegate
            // returns CodeGate only when the card being modified is that source card, and null for
            // any other card.
            AddTriggeredAbility(EventTrigger.OnOtherEncountered)
            .TriggerCondition(data => data.GameState.TurnHistory.None<IceEncounteredRecord>())
            .Instruction()
            .Effects(data => { return new StateCreationEffect(new ModifyCardSubtypeState(pData => pData.CardSource == pData.CardToModify ? new List<Subtype> { Subtype.CodeGate } : null, data.GameState.EncounteredIce), RulesScope.Run); });
        }
    }

    public class TheProfessorKeeperofKnowledge : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new TheProfessorKeeperofKnowledgeState());
        }
        public class TheProfessorKeeperofKnowledgeState : StateEffect
        {
            /// <summary>
            /// For a program, the search stops at the first card instance in AllCardInstances
            /// sharing its title. Only that instance gets its influence cancelled, and every later
            /// copy gets 0. With two copies of a 3-influence program, the first found gets -3 and
            /// the other keeps its cost.
            /// </summary>
            public override int GetInfluenceModifier(CardInstance context)
            {
                if (context.IsProgram)
                {
                    foreach (var ci in GameState.AllCardInstances)
                    {
                        if (context.Info.Title == ci.Info.Title)
                        {
                            return context == ci ? -context.Info.InfluenceCost : 0;
                        }
                    }
                }
                return 0;
            }
        }
    }
}
