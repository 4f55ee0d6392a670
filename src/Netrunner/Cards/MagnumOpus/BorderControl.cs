using Netrunner.Engine;

namespace Netrunner.Cards.MagnumOpus
{
	public class BorderControl : CardRules
	{
		/// <summary>
		/// The credit subroutine counts this server's ice when it resolves, so 3 ice gives 3
		/// credits and 0 ice gives 0.
		/// </summary>
		public override void OnInstantiate()
		{
			//[Trash]: End the run. Use this ability only during a run on this server.
			CardDefinitionUtilities.OnlyDuringRunOnThisServer(AddPaidAbility(Costs.TRASH).Description("End the run. Use this ability only during a run on this server.").Instruction().Effects(delegate (AbilityInvocationData data) { return new EndTheRunEffect(); }));

			//[Subroutine] Gain 1[Credit] for each piece of ice protecting this server.
			AddSubroutineAbility("Gain 1{credit} for each piece of ice protecting this server.").Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation,data.SourceCard.Server.Ice.Count));
			
			//[Subroutine] End the run.
			Subroutine_EndTheRun();
		}
	}
}
