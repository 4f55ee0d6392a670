using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.ReignAndReverie
{
	class District99 : CardRules
	{
		/// <summary>
		/// The power counter is optional and offered only while this turn's history holds no
		/// program or hardware trash record, so later such trashes that turn add nothing.
		/// </summary>
		public override void OnInstantiate()
		{
			//[Click], remove 3 POWER counters: Add a card that matches the faction of your identity from your heap to your grip
			Ability card = AddPaidAbility(new Costs() { Clicks = 1, PowerCounters = 3 })
													.Description("Add a card that matches the faction of your identity from your heap to your grip.")
													.Instruction();
			// Only heap cards sharing the Runner identity's faction are offered.
			CardDefinitionUtilities.Targets_RunnerPicksOneOf(card, data => data.GameState.Heap.Where(ci => ci.Info.Faction == data.GameState.RunnerId.Info.Faction)).Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip));
			//Whenever another program or piece of hardware would be trashed for the first time each turn - You may place 1 POWER counter on this card
			AddTriggeredAbility(EventTrigger.OnOtherTrashed).TriggerCondition(data => data.TriggerParameters.SubjectCard.IsProgramOrHardware).TriggerCondition(data => data.GameState.TurnHistory.CountWhere<TrashRecord>(rec => rec.TrashedCard.IsProgramOrHardware) == 0)
				.Optional()
				.Instruction()
				.Effects(data => new MoveCounterEffect(1, CounterType.Power, null, data.SourceCard));
		}
	}
}
