/*
 * Defines one card's rules: an optional encounter ability and two subroutines. During an encounter
 * the Corp may trash another of its installed cards. If it does, a run-long state stops the Runner
 * from breaking this ice's printed subroutines. The first subroutine moves 1 credit from Runner to
 * Corp, and in the second the Runner trashes an installed card of their choice.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Anvil : CardRules
    {
        public override void OnInstantiate()
        {
            // The selection leaves out the source card, so this ice can never pay its own cost by
            // trashing itself.
            Costs.EffectCost trashCost = Costs.EffectCost.Trash(1, 
                (ecc)=> ecc.GameState.GetInstalledCorpCards().FindAll(ci=>ci != ecc.SourceCard), 
                "Trash 1 of your other installed cards");
            // The AbilityCondition checks the same pool as the cost, another installed Corp card,
            // so the ability is not offered when nothing could pay for it.
            CardDefinitionUtilities.Instruction_NestedEffectCost(
                AddTriggeredAbility(EventTrigger.OnEncounter).Optional()
                .AbilityCondition(data=>data.GameState.GetInstalledCorpCards().Any(card=>card != data.SourceCard)),
                trashCost).IfPaid().Instruction()
                .Effects(data=>new StateCreationEffect(
                    new ProhibitSubroutineBreakState(pData=>pData.IceWithSubroutine == pData.CardSource && pData.IceWithSubroutine.CardRules.GetPrintedSubroutines().Contains(pData.SubroutineToBreak)),
                    RulesScope.Run, data.SourceCard));

            AddSubroutineAbility("Gain 1credit. The Runner loses 1.").Instruction().Effects(data =>
                new RulesEffect[] { new GainCreditsEffect(PlayerSide.Corporation, 1), new LoseCreditsEffect(PlayerSide.Runner, 1) });

            // The Runner chooses the target from the Rig list, and the chosen card is trashed.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(
                AddSubroutineAbility("The Runner trashes 1 of their installed cards.").Instruction(),
                data => data.GameState.Rig.ToList()).Effects(data => new TrashEffect(data.GetTarget()));
        }
    }
}
