using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.ReignAndReverie
{
	public class Daruma : CardRules
	{
		/// <summary>
		/// Offered only if the root holds another card and a source exists: a card in another
		/// server's root or a root-eligible HQ card. The trash resolves before targeting, and the
		/// second target list depends on the first pick via CanCardBeSwappedIntoServer.
		/// </summary>
		public override void OnInstantiate()
		{
			// When the runner approaches this server, you may trash this card to swap 2 cards
			//One of these cards must exist outside the root of the attacked server. The other must exist within the root of the attacked server

			CardDefinitionUtilities.Instruction_RunnerMayJackOut(
				CardDefinitionUtilities.TriggerCondition_RunOnThisServer(
					AddTriggeredAbility(EventTrigger.OnServerApproached).Optional())
				.AbilityCondition(data => data.SourceCard.Server.Root.Any(c => c != data.SourceCard) && (data.GameState.Servers.Where(s=>s!= data.SourceCard.Server).SelectMany(s=>s.Root).Any() || data.GameState.HQ.Hand.Any(c=>c.CanBeInRoot)))
				.Instruction().Effects(data=>new TrashEffect(data.SourceCard))
				.Instruction().Targets((data, _)=>new TargetDefinition() 
				{
					ChoosingPlayer = PlayerSide.Corporation,
					Min = 1,
					Max = 1,
					ValidTargets = data.GameState.Servers.Where(s=>s!= data.GameState.CurrentServer).SelectMany(s=>s.Root).Concat(data.GameState.HQ.Hand.Where(c=>c.CanBeInRoot)).ToList(),
				}, (data,previousTargets)=>new TargetDefinition()
				{
					ChoosingPlayer = PlayerSide.Corporation,
					Min = 1, 
					Max = 1,
					ValidTargets = data.GameState.CurrentServer.Root.Where(c=>data.GameState.CanCardBeSwappedIntoServer(previousTargets.Single(), c, data.GameState.CurrentServer)).ToList(),
				}).Effects(data=>new SwapCardLocationsEffect(data.GetTarget(0), data.GetTarget(1))));
			
		}
	}
}
