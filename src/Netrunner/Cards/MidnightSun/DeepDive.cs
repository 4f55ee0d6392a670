/*
 * An event playable only after successful runs on HQ, R&D and Archives this turn. It sets aside
 * R&D's top 8 cards and has the Runner access one. After a nested one-click cost, the Runner
 * accesses a second. Every card still set aside then returns to R&D, which is shuffled.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class DeepDive : CardRules
	{
		public override void OnInstantiate()
		{
			AddPlayCondition(data => data.GameState.TurnHistory.SuccessfulHQRun() && data.GameState.TurnHistory.SuccessfulRnDRun() && data.GameState.TurnHistory.SuccessfulArchivesRun());

			// Each target list is rebuilt from resolution history at that moment, so a card
			// accessed and moved out of set-aside drops out of the second choice and the final
			// return.
			AddPlayAbility().Instruction().Effects(data => new MoveCardsEffect(data.GameState.RnDTop(8), CardInstanceZoneType.SetAside, false)).Instruction().Targets(data => new TargetDefinition { GroupIndex = 0, ChoosingPlayer = PlayerSide.Runner, Min = 1, Max = 1, ValidTargets = CardsStillSetAsideByThis(data) }).Effects(data => new BeginAccessEffect(data.GetTarget(0, 0))).Instruction_NestedCost(data => Costs.ONE_CLICK).IfPaid().Instruction().Targets(data => new TargetDefinition { GroupIndex = 1, ChoosingPlayer = PlayerSide.Runner, Min = 1, Max = 1, ValidTargets = CardsStillSetAsideByThis(data) }).Effects(data => new BeginAccessEffect(data.GetTarget(1, 0))).Instruction().Effects(data => new RulesEffect[] { new MoveCardsEffect(CardsStillSetAsideByThis(data), CardInstanceZoneType.RnD, false), new ShuffleEffect(CardInstanceZoneType.RnD) });
		}

		private List<CardInstance> CardsStillSetAsideByThis(AbilityInvocationData data)
		{
			// A record counts only if it moved a card to set-aside and that card instance is still
			// in set-aside now.
			return data.ResolutionHistory.Where<CardMovedRecord>(r => r.DestinationZone == CardInstanceZoneType.SetAside && r.NewCardInZone.Zone == CardInstanceZoneType.SetAside).Select(r => r.NewCardInZone).ToList();
		}
	}
}
