/*
 * Advanceable card that gives the Corp one credit per advancement token at each Corp turn start,
 * e.g. 3 tokens give 3.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class UbiquitousVig : CardRules
	{
		public override void OnInstantiate()
		{
			ConfirmNoRezBeforeStartOfTurn = true;
			StaticAbility_CanBeAdvanced();
			AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).AutoTrigger(AutoTriggerStep.GainCredits).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, data.SourceCard.AdvancementTokens));
		}
	}
}
