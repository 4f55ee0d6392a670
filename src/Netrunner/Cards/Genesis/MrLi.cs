/*
 * A one-click ability that draws the Runner 2 cards, then has the Runner pick from the cards just
 * drawn a card to move to the stack.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class MrLi : CardRules
    {
        public override void OnInstantiate()
        {
            // The draw instruction runs before the choice, so the draw records exist when the
            // targets are built. An empty target list gives an empty effect array, and nothing
            // moves.
            AddPaidAbility(Costs.ONE_CLICK)
                .Instruction()
                .Effects(data =>
                    new DrawCardsEffect(
                        PlayerSide.Runner,
                        2))
                .Instruction()
                .Targets(MrLiCardChoice)
                .Effects(
                    data => data.GetTargetList().Any()
                        ? new RulesEffect[]
                        {
                            new MoveCardsEffect(
                                data.GetTarget(),
                                CardInstanceZoneType.Stack,
                                false
                            )
                        }
                        : new RulesEffect[] {}
                );
        }

        private TargetDefinition MrLiCardChoice(AbilityInvocationData data)
        {
            // Valid targets are only the cards recorded as drawn during this resolution.
            var cardsDrawn = data.ResolutionHistory.OfType<CardDrawRecord>()
                .Select(r => r.Card)
                .ToList();
            // For example, 2 cards drawn gives Min = Max = 1, so exactly one must be picked; 0
            // drawn gives 0, so no pick is needed.
            var minMax = Math.Min(1, cardsDrawn.Count);
            return new TargetDefinition
            {
                ChoosingPlayer = PlayerSide.Runner, Min = minMax, Max = minMax, ValidTargets = cardsDrawn
            };
        }
    }
}
