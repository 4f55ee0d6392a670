/*
 * Icebreakers get -2 strength while any ice has been derezzed during the current run. Once per
 * turn, as a run begins, the Corporation may derez one rezzed ice on another server to gain 1
 * credit.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class StegodonMKIV : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((card) => new ModifyCardStrengthState(
                (pData) => IceHasBeenDerezzedThisRun(pData) && pData.CardToModify.GetFinalSubtypes().Contains(Subtype.Icebreaker) ? -2 : 0));

            // CanBePaidFunc and SelectionFunc use the same server filter, so the cost is offered
            // only when a candidate exists. Min = Max = 1 means cards[0] is always the chosen ice.
            Ability attemptGain = CardDefinitionUtilities.Instruction_NestedEffectCost(CardDefinitionUtilities.OncePerTurn(AddTriggeredAbility(EventTrigger.OnRunBegin).Optional()).Instruction(),
                new Costs.EffectCost {
                    CanBePaidFunc = (effectCostContext) => effectCostContext.GameState.Servers.Any((s) => s != effectCostContext.GameState.CurrentServer && s.Ice.Any( (ice) => ice.IsRezzed)),
                    SelectionFunc = (effectCostContext) => effectCostContext.GameState.Servers.Where((s) => s != effectCostContext.GameState.CurrentServer).SelectMany( (s) => s.Ice.Where((ice) => ice.IsRezzed)).ToList(),
                    Min = 1,
                    Max = 1,
                    EffectsFunc = (effectCostContext, cards) => new List<RulesEffect> { new DerezEffect(cards[0]) }
                })
                .IfPaid().Instruction();

            attemptGain.Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 1));
        }

        /// <summary>
        /// This returns false outside a run. During a run it finds the latest run start in turn
        /// history and looks for a derez of ice with a later timestamp, so derezzes from earlier
        /// runs in the same turn don't count.
        /// </summary>
        private bool IceHasBeenDerezzedThisRun(ModifyCardStrengthState.PredicateData pData)
        {
            if (pData.GameState.RunState == RunState.None)
                return false;

            var rsr = pData.GameState.TurnHistory.GetMostRecentRunStart();
            return pData.GameState.TurnHistory.Any<DerezRecord>((r) => r.Timestamp > rsr.Timestamp && r.DerezzedCard.IsIce);
        }
    }
}
