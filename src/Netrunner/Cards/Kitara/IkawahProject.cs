/*
 * Adds a steal cost of one click plus 2 credits, both held in one Costs object.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
	public class IkawahProject : CardRules
	{
		public override void OnInstantiate()
		{
			//The Runner must spend [Click] - spend 2[Credit]
			AddAdditionalCost("As an additional cost to steal Ikawah Project, the Runner must spend click, and 2{credit}.", SpendingType.Steal, new Costs()
			{
				Clicks = 1,
				Credits = 2
			});
		}
	}
}
