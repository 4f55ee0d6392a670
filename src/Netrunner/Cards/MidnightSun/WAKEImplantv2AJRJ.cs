/*
 * Defines one card's rules: 1 meat damage on install and 1 power counter for each successful HQ
 * run. When breaching R&D, the Runner may spend any number of stored counters for the same number
 * of extra accesses.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun
{
    public class WAKEImplantv2AJRJ : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnInstall), 1, DamageType.Meat, true);

            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition((data) => data.GameState.CurrentServer is HQ),
                CounterType.Power, 1);

            // The Runner picks a number from 0 up to PowerCounters. That value both adds accesses
            // and removes counters. For example, 3 counters and a choice of 2 give 2 extra
            // accesses and leave 1 counter.
            AddTriggeredAbility(EventTrigger.OnBreach)
                .Optional()
                .TriggerCondition(data=>data.GameState.CurrentServer is RnD)
                .Instruction().Choice("AdditionalAccesses", 
                    data=> new NumericDecisionRequest() 
                    { Minimum = 0, Maximum = data.SourceCard.PowerCounters, DecidingPlayer = PlayerSide.Runner }).Effects(
                        data=> new RulesEffect[] 
                        {
                            new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(data.GetTypedDecision<NumericDecisionResponse>("AdditionalAccesses").Value), RulesScope.Run), 
                            new MoveCounterEffect(data.GetTypedDecision<NumericDecisionResponse>("AdditionalAccesses").Value, CounterType.Power, data.SourceCard, null)
                        });
        }
    }
}
