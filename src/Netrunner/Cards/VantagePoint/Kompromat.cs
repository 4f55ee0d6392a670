/*
 * Runs a server that has at least one piece of ice. After a successful run, the Corporation must
 * derez one rezzed ice there or take 1 bad publicity. The play ability then removes this card from
 * the game.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class Kompromat : CardRules
    {
        public override void OnInstantiate()
        {
            // The cost can be paid only while the run's current target has rezzed ice.
            // SelectionFunc offers just those pieces. With Min and Max at 1, the effect derezzes
            // cards[0], the single pick.
            AddPlayAbility().Instruction_RunServerWithCondition((server) => server.Ice.Count > 0)
                    .LinkedTriggeredAbility(EventTrigger.OnRunEnded).TriggerCondition(
                        (data) => data.TriggerParameters.SubjectRun.SuccessState == RunSuccessState.Successful)
					.Instruction_NestedEffectCost(PlayerSide.Corporation, new Costs.EffectCost()
					{
						Min = 1,
						Max = 1,
                        CanBePaidFunc = (effectCostContext) => effectCostContext.AbilityInvocationData.TriggerParameters.SubjectRun.CurrentTarget.Ice.Any((ice) => ice.IsRezzed == true),
						SelectionFunc = (effectCostContext) => effectCostContext.AbilityInvocationData.TriggerParameters.SubjectRun.CurrentTarget.Ice.Where((ice) => ice.IsRezzed == true).ToList(),
						EffectsFunc = (effectCostContext, cards) => new List<RulesEffect>()
                        {
                            new DerezEffect(cards[0])
                        }
					}).IfNotPaid().Instruction()
                        .Effects((data) => new BadPublicityEffect(1))
				.EndLinkedTriggeredAbility()
				.Instruction()
				.Effects((data) => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard));
        }
    }
}
