/*
 * On rez during a run on its server, the Corporation may derez one other rezzed installed
 * Corporation card. If it does, the Runner cannot use paid abilities on bioroid cards for the rest
 * of the turn. The custom cost uses the same filter to decide whether it can be paid and to list
 * the candidates.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Hakarl10 : CardRules
    {
        public override void OnInstantiate()
        {
            // Min and Max are both 1, so exactly one card is chosen and EffectsFunc reads only
            // cards[0]. Excluding SourceCard stops this ice from derezzing itself.
            var costs = new Costs.EffectCost()
            {
                CanBePaidFunc = (effectCostData) => 
                    effectCostData.GameState.GetInstalledCorpCards().Any(c => c != effectCostData.SourceCard && c.IsRezzed),
                Min = 1,
                Max = 1,
                SelectionFunc = (effectCostData) =>
                    effectCostData.GameState.GetInstalledCorpCards().Where(c => c != effectCostData.SourceCard && c.IsRezzed).ToList(),
                EffectsFunc = (effectCostData, cards) =>
                    new List<RulesEffect>() {new DerezEffect(cards[0])}
            };
            CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnRez).Optional()
                .TriggerCondition((data => (data.GameState.CurrentServer == data.SourceCard.Server))), costs).IfPaid().Instruction()
                .Effects(data => new StateCreationEffect(new CannotUseAbilityState(IsRunnerPaidAbilityOnBioroid), RulesScope.Turn));
        }

        /// <summary>
        /// Predicate for CannotUseAbilityState that matches only when the Runner wants a paid
        /// ability on a bioroid card.
        /// </summary>
        internal static bool IsRunnerPaidAbilityOnBioroid(CannotUseAbilityState.PredicateData pData)
        {
                return pData.PlayerSide == PlayerSide.Runner && pData.DesiredAbility.AbilityType == AbilityType.Paid && pData.DesiredCard.IsBioroid;
        }
    }
}
