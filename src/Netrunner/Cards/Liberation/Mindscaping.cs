/*
 * Offers a modal play ability with exactly one mode chosen. The first mode gains the Corporation 4
 * credits and draws 2 cards, then has the Corporation pick a card from HQ to move onto R&D. The
 * second mode deals net damage equal to the Runner's tags, capped at 3.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Mindscaping : CardRules
    {
        public override void OnInstantiate()
        {
            // Targets_CorpPicksOneOf wraps the first mode's second instruction, so the HQ pick is
            // a separate step after the gain and draw. The chain then continues into the second
            // mode. Under the cap, 5 tags gives 3 net damage, 2 tags gives 2, and 0 tags gives 0.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPlayAbility().Instruction()
                                                                           .Modes()
                                                                           .SelectionCount(1)
                                                                           .Mode("Gain 4{credit} and draw 2 cards. Add 1 card from HQ to the top of R&D.")
                                                                           .Instruction()
                                                                           .Effects(data => new RulesEffect[]
                                                                           {
                                                                               new GainCreditsEffect(PlayerSide.Corporation, 4),
                                                                               new DrawCardsEffect(PlayerSide.Corporation, 2)
                                                                           })
                                                                           .Instruction(),
                                               data => data.GameState.HQ.Hand)
                                   .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.RnD, true))
                                   .Mode("Do X net damage. X is equal to the number of tags the Runner has, up to 3.")
                                   .Instruction()
                                   .Effects(data => new DamageEffect(Math.Min(3, data.GameState.Tags), DamageType.Net));
        }
    }
}
