/*
 * On rez during a run on its own server, the Corporation may trash one card from HQ. If it pays,
 * it picks one card in the Runner's rig, and that card's breaking abilities cannot break
 * subroutines for the rest of the run. This ice also carries an end-the-run subroutine.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Hafrun : CardRules
    {
        public override void OnInstantiate()
        {
            // The calls nest inside out: the trigger, then the trash cost, then the IfPaid gate,
            // and then the Corporation's pick among rig cards.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnRez).Optional()
                .TriggerCondition(data => data.GameState.CurrentServer == data.SourceCard.Server),
                Costs.EffectCost.Trash(1, gs => gs.HQ.Hand, "Trash 1 card from HQ")
            ).IfPaid().Instruction(), data => data.GameState.Rig.ToList()
            ).Effects(data => new StateCreationEffect(new ProhibitSubroutineBreakState(pData =>
                (pData.CardWithBreakingAbility == data.GetTarget())), RulesScope.Run));

            Subroutine_EndTheRun();
        }
    }
}
