/*
 * On rez during a run on its server, the Corporation may give the Runner 2 credits. If it does,
 * the Runner can break at most one of this ice's printed subroutines for the rest of the run. It
 * has subroutines for one tag, 2 net damage and an optional draw of 2.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class UnsmilingTsarevna : CardRules
    {
        public override void OnInstantiate()
        {
            var instr = CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnRez).Optional()
                .TriggerCondition((data => (data.GameState.CurrentServer == data.SourceCard.Server))),
                new Costs.EffectCost()
                {

                    EffectsFunc = (effectCostData, cards) =>
                        new List<RulesEffect>() { new GainCreditsEffect(PlayerSide.Runner, 2) }
                }
            ).IfPaid().Instruction();
            instr.Effects(data => new StateCreationEffect(new MaxSubBreaksFromSetState(pData =>
            {
                // Yields null for any other ice, so the limit applies to this card only.
                if (pData.IceWithSubroutine != pData.CardSource) { return null; }

                // The capped set is the intersection of current and printed subroutines.
                // Subroutines gained from other effects are not printed, so they fall outside the
                // one-break limit.
                var subs = pData.CardSource.GetFinalSubroutines().Intersect(pData.CardSource.CardRules.GetPrintedSubroutines()).ToList();
                return new List<MaxSubBreaksFromSet>()
                    { new MaxSubBreaksFromSet() {MaxToBreak = 1, SubsInSet = subs} };
            }), RulesScope.Run, data.SourceCard));

            AddSubroutineAbility("Give the Runner 1 tag.").Instruction().Effects(data => new TagsEffect(1));
            Subroutine_Damage(2, DamageType.Net, true);
            // The draw is optional through Instruction_May, and the cards drawn go to the
            // Corporation.
            AddSubroutineAbility("You may draw 2 cards.").Instruction_May("Draw 2 cards", PlayerSide.None).Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 2));
        }
    }
}
