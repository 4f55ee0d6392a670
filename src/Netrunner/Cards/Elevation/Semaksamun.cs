/*
 * Defines ice whose printed subroutines can be broken only by fracters. Its subroutine ends the
 * run unless the Runner suffers 3 net damage.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Elevation
{
    public class Semaksamun : CardRules
    {
        public override void OnInstantiate()
        {
            // The prohibition needs all three conditions. It applies to this ice, to breakers
            // without the Fracter subtype, and only to subroutines printed on the card.
            // Subroutines gained by other means stay breakable.
            AddStaticAbility(card => new ProhibitSubroutineBreakState(pData => pData.IceWithSubroutine == pData.CardSource
                                                                    && !pData.CardWithBreakingAbility.GetFinalSubtypes().Contains(Subtype.Fracter)
                                                                    && pData.IceWithSubroutine.CardRules.GetPrintedSubroutines().Contains(pData.SubroutineToBreak)));

            // CanBePaidFunc always returns true, so the damage cost is always payable. The run
            // ends only when the Runner does not pay it.
            CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Instruction_NestedEffectCost(AddSubroutineAbility("End the run unless the Runner suffers 3 net damage."), PlayerSide.Runner,
                new Costs.EffectCost()
                {
                    CanBePaidFunc = (effectCostData) => { return true; },
                    EffectsFunc = (effectCostData, cards) => { return new List<RulesEffect>
                                                                { new DamageEffect(3, DamageType.Net).WithRunnerResponsible() };
                    }
                })
            .IfNotPaid());
        }
    }
}
