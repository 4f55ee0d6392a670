/*
 * While active, adds 1 to advancement costs and, through TheSourceState, adds a 3-credit steal
 * cost to agendas. It trashes itself when another card is scored or stolen.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.CreationAndControl
{
	public class TheSource : CardRules
	{
		public override void OnInstantiate()
		{
			AddStaticAbility(card=>new ModifyAdvanceCostState(data=>1));
			AddStaticAbility(card => new TheSourceState());
			AddTriggeredAbility(EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen).Instruction().Effects(data => new TrashEffect(data.SourceCard));
		}
		
		public class TheSourceState : StateEffect
		{
			public override List<AdditionalCost> GetAdditionalCostModifier(CardInstance context, Server server)
			{
				List<AdditionalCost> ret = new();
				// A null context or a non-agenda card gets an empty list, so no cost is added.
				if (context != null && context.Info.Type == CardType.Agenda)
					ret.Add(new AdditionalCost("", SpendingType.Steal, Costs.FromCredits(3)));
				return ret;
			}
		}
	}
}
