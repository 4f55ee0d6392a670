/*
 * Ice that AI icebreakers cannot break. One subroutine lets the Corp trash an installed AI
 * program, and another deals 1 net damage.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Swordsman : CardRules
    {
        public class SwordsmanState : StateEffect
        {
            public override bool ProhibitSubroutineBreak(CardInstance ice, CardInstance icebreaker, Ability subroutineToBreak)
            {
                // Owner == ice limits the prohibition to this card, so other ice stays breakable
                // by AI programs.
                return Owner == ice && icebreaker.GetFinalSubtypes().Contains(Subtype.AI);
            }
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new SwordsmanState());

            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                AddSubroutineAbility().Description("Trash 1 AI program.").Instruction(),
                data => data.GameState.InstalledPrograms().Where(ci => ci.GetFinalSubtypes().Contains(Subtype.AI)) 

                ).Effects(data => new TrashEffect(data.GetTargetList(), true));

            Subroutine_Damage(1, DamageType.Net, true);
        }
    }
}
