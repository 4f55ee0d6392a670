/*
 * Once per run, when other ICE on this card's server is approached, the Corporation may pay a
 * nested cost: choose exactly one ICE from HQ to swap places with the approached ICE. Only if that
 * cost is paid is the Runner then allowed to jack out.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Midori : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunnerMayJackOut(
                CardDefinitionUtilities.Instruction_NestedEffectCost(CardDefinitionUtilities.OncePerRun(AddTriggeredAbility(EventTrigger.OnOtherApproached)).AbilityCondition(
                        data => { return data.SourceCard.Server == data.TriggerParameters.SubjectCard.Server; }).Optional(),
                    PlayerSide.Corporation, new Costs.EffectCost()
                        {CanBePaidFunc = data => { return data.GameState.HQ.Hand.Any(c => c.Info.Type == CardType.ICE); }, Min = 1, Max = 1, SelectionFunc = data => { return data.GameState.HQ.Hand.Where(c => c.Info.Type == CardType.ICE).ToList(); }, EffectsFunc = (data, cards) => { return new List<RulesEffect> {new SwapCardLocationsEffect(data.GameState.GetApproachedIce(), cards[0])}; },}).IfPaid());
        }
    }
}
