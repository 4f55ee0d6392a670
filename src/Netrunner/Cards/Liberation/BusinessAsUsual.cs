/*
 * Offers a modal play ability. The number of modes chosen depends on the threat level. The first
 * mode lets the Corporation place one advancement counter on each of up to two advanceable cards.
 * The second mode strips every virus counter from one chosen card, either an installed Corporation
 * card or a card in the rig. Each mode uses its own target group index, and its effects read
 * targets back by that index.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class BusinessAsUsual : CardRules
    {
        public override void OnInstantiate()
        {
            // A threat level of 3 or more allows both modes; for example, threat 2 gives one mode
            // and threat 3 gives two.
            AddPlayAbility().Instruction().Modes().SelectionCount(data => data.GameState.GetThreatLevel() >= 3
                                                                         ? 2
                                                                         : 1)
                            .Mode("Place 1 advancement counter on each of up to 2 installed cards you can advance.")
                            .Instruction()
                            .Targets(data => new TargetDefinition
                            {
                                ChoosingPlayer = PlayerSide.Corporation,
                                Min = 0,
                                Max = 2,
                                GroupIndex = 0,
                                ValidTargets = data.GameState.GetAdvanceableCards()
                            })
                            .Effects(data => data.GetCombinedTargetLists()
                                                 .Select(c => new MoveCounterEffect(1, CounterType.Advancement,
                                                     null, c))
                                                 .ToArray())
                            .Mode("Remove all virus counters from 1 installed card.")
                            .Instruction()
                            .Targets(data => new TargetDefinition
                            {
                                ChoosingPlayer = PlayerSide.Corporation,
                                Min = 1,
                                Max = 1,
                                GroupIndex = 1,
                                ValidTargets = data.GameState.GetInstalledCorpCards()
                                                   .Where(c => c.VirusCounters > 0)
                                                   .Concat(data.GameState.Rig
                                                               .Where(c => c.VirusCounters > 0))
                                                   .ToList()
                            })
                            .Effects(data =>
                            {
                                // Group 1, index 0 matches the GroupIndex of the second mode's
                                // target definition, which allows exactly one card.
                                var target = (data.GetTarget(1, 0));
                                // The count is read from the target when the effect is built. For
                                // example, a card holding 3 virus counters has 3 moved off it with
                                // no destination.
                                return new MoveCounterEffect(target.VirusCounters, CounterType.Virus, target, null);
                            });
        }
    }
}
