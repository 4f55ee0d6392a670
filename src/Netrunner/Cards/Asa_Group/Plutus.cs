/*
 * Defines a card whose rez needs an extra cost: either forfeit an agenda, or reveal and trash 3 HQ
 * cards. Its optional turn-start ability lets the Corporation play a Transaction operation from
 * Archives, which is removed from the game after it resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine.Networking;

namespace Netrunner.Cards.Asa_Group
{
    public class Plutus : CardRules
    {
        public override void OnInstantiate()
        {
            // The outer EffectCosts holds the forfeit option, and the single entry in Alternatives
            // is the other way to pay the same extra cost.
            Costs rezCost = new Costs()
            {
                EffectCosts = new List<Costs.EffectCost>()
                {
                    Costs.EffectCost.Forfeit()
                },
                Alternatives = new List<Costs>() 
                {
                    new Costs() {
                        EffectCosts = new List<Costs.EffectCost>()
                        {
                            new Costs.EffectCost() {
                                // Min and Max of 3 require exactly three cards. CanBePaidFunc
                                // rules this option out when HQ holds fewer than three, and the
                                // same three selected cards are first revealed, then trashed.
                                Min = 3,
                                Max = 3,
                                CanBePaidFunc = ctx => ctx.GameState.HQ.Hand.Count >= 3,
                                SelectionFunc = ctx => ctx.GameState.HQ.Hand,
                                EffectsFunc = (ctx, cards) => new List<RulesEffect>()
                                {
                                    new RevealEffect( PlayerSide.Corporation, cards ),
                                    new TrashEffect( cards )
                                },
                                Description = "Reveal and trash 3 cards from HQ"
                            }
                        }
                    }
                }
            };

            // The cost is tied to SpendingType.Rez, so it applies when rezzing and not to other
            // spending.
            AddAdditionalCost( "As an additional cost to rez Plutus, forfeit 1 agenda or reveal and trash 3 cards from HQ.",
                               SpendingType.Rez, rezCost );
            AddTriggeredAbility( EventTrigger.OnCorpTurnBegin )
                .Optional()
                .Instruction()
                .ResolutionTimeActions( PlutusRTA );
        }
                                   
        /// <summary>
        /// Offers each Archives discard card that is an Operation and whose final subtypes include
        /// Transaction. Each offer is flagged for removal from the game after it resolves, and a
        /// pass is always appended. With no eligible card, only the pass remains.
        /// </summary>
        private AvailableAction[] PlutusRTA( AbilityInvocationData data )
        {
            var availableActions = data.GameState.Archives.Discard
                .Where( ci => ci.Info.Type == CardType.Operation &&
                         ci.GetFinalSubtypes().Contains( Subtype.Transaction ) )
                .Select( ci => new AvailableAction()
                {
                    Type = PlayerActionType.PlayEventOrOp,
                    Card1 = ci,
                    RemoveFromGameAfterResolvingEventOrOp = true
                } )
                .Append( new AvailableAction()
                {
                    Type = PlayerActionType.PassPriority
                } );

            return availableActions.ToArray();
        }
    }
}
