/*
 * Card rules that draw the Runner 4 cards at Runner turn end if this card was installed this turn,
 * and interrupt a Runner draw when no Runner card has been drawn yet this turn, showing cards from
 * the stack top and letting the Runner move one of them to the stack.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class TheClassAct : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd)
				.AbilityCondition(data => data.GameState.TurnHistory.Any<InstallRecord>(r => r.InstalledCard == data.SourceCard))
				.Instruction_DrawCards(PlayerSide.Runner, 4);
			
			AddTriggeredInterruptAbility()
				.RelevanceCondition((data, effects) => effects.Any(e => e is DrawCardsEffect d && d.mPlayer == PlayerSide.Runner)
				                                       && data.GameState.TurnHistory.None<CardDrawRecord>(r => r.Card.Info.Side == PlayerSide.Runner))
				.Instruction()
				.Effects(data => new LookAtCardEffect(GetCardsToLookAt(data), PlayerSide.Runner, false))
				.Instruction()
				.Targets_RunnerPicksOneOf(GetCardsToLookAt)
				.Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Stack, false));
		}

		List<CardInstance> GetCardsToLookAt(AbilityInvocationData data)
		{
			// Single throws unless exactly one imminent DrawCardsEffect exists; a draw of 2 means
			// the top 3 cards are looked at.
			var eff = data.TimingEngine.GetImminentEffects().Single(e => e is DrawCardsEffect) as DrawCardsEffect;
			return data.GameState.StackTop(eff.mDrawAmount + 1).ToList();
		}
	}
}
