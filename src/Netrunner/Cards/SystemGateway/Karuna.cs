using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
	public class Karuna : CardRules
	{
		public override void OnInstantiate()
		{
			// Sub: Do 2 net damage. Runner may choose to jack out.
			CardDefinitionUtilities.Instruction_RunnerMayJackOut(
				CardDefinitionUtilities.Instruction_Damage(AddSubroutineAbility("Do 2 net damage. The Runner may jack out."), 2, DamageType.Net, true)
			);

			// The second subroutine does 2 net damage without the jack-out option.
			Subroutine_Damage(2, DamageType.Net, true);
		}
	}
}
