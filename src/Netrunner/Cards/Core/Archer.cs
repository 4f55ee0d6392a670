/*
 * Rezzing requires an extra forfeit-an-agenda cost, then four subroutines are registered in call
 * order: a 2-credit Corp gain, two program trashes and an end-the-run.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Archer : CardRules
    {
        public override void OnInstantiate()
        {
            // The effect cost can be paid only if some scored agenda can be forfeited; Min and Max
            // of 1 ask for exactly one selection, so cards[0] is the chosen agenda.
            AddAdditionalCost("As an additional cost to rez Archer, the Corp must forfeit an agenda.", SpendingType.Rez,
                new Costs
                {
                    EffectCosts = new List<Costs.EffectCost>
                    {
                        new() { CanBePaidFunc = data => data.GameState.CorpScorePile.Any(c => c.CanBeForfeited()), 
                            Min = 1, Max = 1,
                            SelectionFunc = (data) => data.GameState.CorpScorePile.Where(c => c.CanBeForfeited()).ToList(),
                            EffectsFunc = (data, cards) => new List<RulesEffect> { MoveCardsEffect.CreateForfeitAgenda(cards[0]) }
                        }
                    }
                });
            AddSubroutineAbility("The Corp gains 2{credit}.").Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2));
            Subroutine_TrashOneProgram();
            Subroutine_TrashOneProgram();
            Subroutine_EndTheRun();
        }
    }
}
