/*
 * The play ability lets the corp pay a nested cost of revealing one agenda from HQ. If it is paid,
 * the runner gains 1 click and draws 1 card; if not, the runner looks at the top 3 cards of R&D.
 */
using Netrunner;
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class ChrysopoeianSkimming : CardRules
    {
        public override void OnInstantiate()
        {
            // The cost is payable only while HQ holds an agenda; Min and Max of 1 mean exactly one
            // agenda is chosen, so cards[0] is that choice.
            CardDefinitionUtilities.Instruction_NestedEffectCost(AddPlayAbility(), PlayerSide.Corporation,
                new Costs.EffectCost()
                {
                    CanBePaidFunc = effectCostData => effectCostData.GameState.HQ.Hand.Any(c => c.Info.Type == CardType.Agenda),
                    Min = 1,
                    Max = 1,
                    SelectionFunc = effectCostData => effectCostData.GameState.HQ.Hand.Where(c => c.Info.Type == CardType.Agenda).ToList(),
                    EffectsFunc = (effectCostData, cards) => new List<RulesEffect>()
                    {
                        new RevealEffect(PlayerSide.Corporation, cards[0])
                    }
                }).IfPaid().Instruction()
                    .Effects(data => new RulesEffect[]
                    {
                        new GainClicksEffect(PlayerSide.Runner, 1),
                        new DrawCardsEffect(PlayerSide.Runner, 1)
                    }).IfNotPaid().Instruction()
                        .Effects(data => new LookAtCardEffect(data.GameState.RnDTop(3), PlayerSide.Runner, true));
        }
    }
}
