/*
 * Whenever another agenda is scored or stolen, the Corp picks exactly one option: draw 2 cards or
 * gain 2 credits.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.ReignAndReverie
{
	public class SportsmetalGoBigorGoHome : CardRules
	{
		/// <summary>
		/// A choice of 0 matches the first listed option, drawing; any other value gains credits,
		/// so reordering Options would swap the outcomes.
		/// </summary>
		public override void OnInstantiate()
		{
			//Whenever another agenda is scored or stolen - Choose to draw 2 cards or gain 2{credit}.
			AddTriggeredAbility(EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen).Instruction()
				.Choice(data => new SelectSimpleOptionRequest() { DecidingPlayer = PlayerSide.Corporation, Options = new List<string>() { "Draw 2 cards.", "Gain 2{credit}." }, EnabledOptions = new List<bool>() { true, true }, Minimum = 1, Maximum = 1 })
				.Effects(data => data.GetSimpleOptionChoice() == 0 ?
							new RulesEffect[] { new DrawCardsEffect(PlayerSide.Corporation,2) }
							: new RulesEffect[] { new GainCreditsEffect(PlayerSide.Corporation, 2) });
		}
	}
}
