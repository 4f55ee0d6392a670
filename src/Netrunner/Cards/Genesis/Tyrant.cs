/*
 * Ice that can be advanced only while rezzed and only by itself. Its end-the-run subroutines are
 * kept equal in number to its advancement tokens.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Tyrant : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => new CanBeAdvancedState(pData => pData.CardToAdvance.CardState == CardState.Rezzed && object.ReferenceEquals(pData.CardToAdvance, pData.CardSource)));
        }

        /// <summary>
        /// Grows the list by appending new subroutines and shrinks it from index 0. With 3
        /// subroutines and 1 token, the first two are removed; zero tokens empties the list.
        /// </summary>
        public override void DoHackySubroutineModification(CardInstance card)
        {
            int needed = card.AdvancementTokens;

            while (card.VariableSubroutines.Count < needed)
            {
                Ability newSubroutine = CreateIndependentSubroutineAbility().Description("End the run").Instruction_EndTheRun();
                card.VariableSubroutines.Add(newSubroutine);
            }

            while (card.VariableSubroutines.Count > needed)
            {
                card.VariableSubroutines.RemoveAt(0);
            }
        }
    }
}
