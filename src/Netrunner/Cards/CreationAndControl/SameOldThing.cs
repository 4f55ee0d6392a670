/*
 * A paid ability that costs two clicks and trashes this card offers, at resolution, a choice of
 * events from the heap.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.CreationAndControl
{
	public class SameOldThing : CardRules
	{
		public override void OnInstantiate()
		{
			AddPaidAbility(new Costs { Clicks = 2, TrashThis = true}).Description("Play an event from your heap (paying its play cost).")
				.Instruction()
				.ResolutionTimeActions(SameOldThingRTA);
		}
		
		/// <summary>
		/// Offers one play action per event in heap order and always appends a pass, so the list is
		/// never empty.
		/// </summary>
		AvailableAction[] SameOldThingRTA(AbilityInvocationData data) 
			=> data.GameState.Heap.Where(ci=>ci.Info.Type == CardType.Event).Select(ci => new AvailableAction {Type = PlayerActionType.PlayEventOrOp, Card1 = ci })
				.Append(new AvailableAction {Type = PlayerActionType.PassPriority })
				.ToArray();

	}
}
