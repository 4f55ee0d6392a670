/*
 * Card rules with two click abilities, each wrapped by OncePerTurn: one gains the Runner 2
 * credits, the other offers an install action for every program or hardware in the grip at 1
 * credit less, plus a pass.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class TheArtist : CardRules
	{
		public override void OnInstantiate()
		{
			CardDefinitionUtilities.OncePerTurn(SimpleEffectPaidAbility(Costs.ONE_CLICK, () => new GainCreditsEffect(PlayerSide.Runner, 2)));
			
			AvailableAction[] TheArtistRTA(AbilityInvocationData data)
			{
				// With no program or hardware in the grip, the returned array holds only the pass
				// action; the modifier of -1 turns a 3-credit program into a 2-credit install.
				return data.GameState.GetGripForPlayOrInstall().Where(ci => ci.IsProgramOrHardware)
				           .Select(ci => new AvailableAction()
				                         {
					                         Type = PlayerActionType.InstallRunner,
					                         Card1 = ci,
					                         CreditCostModifier = -1,
				                         }).Append(new AvailableAction()
				                                   {
					                                   Type = PlayerActionType.PassPriority
				                                   }).ToArray();
			}
			
			CardDefinitionUtilities.OncePerTurn(AddPaidAbility(Costs.ONE_CLICK)
			                 .Description("Install a program or piece of hardware, paying 1{credit} less.")
			                 .Instruction()
			                 .ResolutionTimeActions(TheArtistRTA));
		}
	}
}
