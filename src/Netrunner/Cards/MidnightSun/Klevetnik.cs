/*
 * On rez during a run on its server, the Corporation may let the Runner gain 2 credits. If it
 * does, the Corporation picks one resource in the rig, which loses all abilities for the next
 * Corporation turn scope. It also has an end-the-run subroutine.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Klevetnik : CardRules
    {
        public override void OnInstantiate()
        {
            // The only member this cost sets is EffectsFunc, so paying it means giving the Runner
            // 2 credits.
            var instr = CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnRez).Optional()
                .TriggerCondition(data => (data.GameState.CurrentServer == data.SourceCard.Server)),
                new Costs.EffectCost()
                {

                    EffectsFunc = (effectCostData, cards) =>
                        new System.Collections.Generic.List<RulesEffect>() { new GainCreditsEffect(PlayerSide.Runner, 2) }
                }
            ).IfPaid().Instruction();

            // Candidates are limited to resources, and the chosen target is read from data when
            // the state is created.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(instr, data => data.GameState.Rig.Where(c => c.Info.Type == CardType.Resource).ToList()).Effects(data => new StateCreationEffect(new LoseAllAbilitiesState(
                        pData => pData.Candidate == data.GetTarget()), RulesScope.NextCorpTurn));
            Subroutine_EndTheRun();
        }
    }
}
