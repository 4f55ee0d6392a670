/*
 * An operation with a doubled additional cost that offers the Corp an install of any agenda, asset
 * or ice from the Archives discard.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class RetirementPlan : CardRules
    {
        public override void OnInstantiate()
        {
            // Builds one install action per eligible discard card, with no discount or other cost
            // fields set on the action.
            AvailableAction[] RetirementPlanRTA(AbilityInvocationData data)
            {
                return data.GameState.Archives.Discard
                    .Where(ci => ci.Info.Type == CardType.Agenda || ci.Info.Type == CardType.Asset || ci.Info.Type == CardType.ICE)
                    .Select(ci => new AvailableAction() 
                    { 
                        Type = PlayerActionType.InstallCorp,
                        Card1 = ci
                    }).ToArray();
            }

            AdditionalCost_Double();

            AddPlayAbility()
                .Instruction()
                .ResolutionTimeActions(RetirementPlanRTA);
        }
    }
}
