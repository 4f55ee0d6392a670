/*
 * Defines one card's rules: an extra rez cost plus three subroutines. To rez it, the Corp must
 * derez another rezzed Harmonic ice. The subroutines deal 1 core damage and then trash one program
 * twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Bloop : CardRules
    {
        public override void OnInstantiate()
        {
            // The variable is named trashCost, but its EffectsFunc derezzes the chosen card.
            // CanBePaidFunc and SelectionFunc use the same filter: rezzed Harmonic ice other than
            // this card.
            Costs.EffectCost trashCost = new Costs.EffectCost()
            {
                CanBePaidFunc = (effectCostData) => effectCostData.GameState.GetInstalledCorpCards().Any(c => c != effectCostData.SourceCard && c.IsRezzed && c.GetFinalSubtypes().Contains(Subtype.Harmonic) && c.IsIce),
                Min = 1,
                Max = 1,
                SelectionFunc = (effectCostData) => effectCostData.GameState.GetInstalledCorpCards().Where(c => c != effectCostData.SourceCard && c.IsRezzed && c.GetFinalSubtypes().Contains(Subtype.Harmonic) && c.IsIce).ToList(),
                EffectsFunc = (effectCostData, cards) =>{
                    // Min and Max are both 1, so cards holds exactly one selection and cards[0] is
                    // it.
                    return new List<RulesEffect>() { new DerezEffect(cards[0]) };
                }
            };

            // The cost is attached as an additional cost on rez, so it applies on top of the
            // normal rez cost.
            AddAdditionalCost("Not in NRDB.", SpendingType.Rez, new Costs() { EffectCosts = new List<Costs.EffectCost>() { trashCost } });

            Subroutine_Damage(1, DamageType.Core, true);
            Subroutine_TrashOneProgram();
            Subroutine_TrashOneProgram();
        }
    }
}
