/*
 * Needs at least one other grip card to play. It deals 1 core damage, then runs R&D, and a
 * successful R&D run gets an R&D access modifier of 3 for that run.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class Finality : CardRules
	{
		public override void OnInstantiate()
		{
			// The played card itself is excluded, so a grip holding only this card can't play it.
			AddPlayCondition(data => data.GameState.GetGripForRevealOrTrash().Count(c => c != data.SourceCard) >= 1);
			AddPlayAbility().Instruction_Damage(1, DamageType.Core).Instruction_RunRnD();
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun).AbilityCondition(dtData => dtData.GameState.CurrentServer is RnD).Instruction().Effects(dtData => new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(3), RulesScope.Run, null));
		}
	}
}
