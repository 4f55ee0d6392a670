using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class LaCostaGrid : CardRules
	{
		public override bool CanInstall(Server target)
		{
			// A null target also passes this check; any central server is refused.
			return target is RemoteServer || target == null;
		}

		public override void OnInstantiate()
		{
			//When your turn begins - You may choose 1 card in this server's root. Advance that card once.
			ConfirmNoRezBeforeStartOfTurn = true;
			// Fires in the credit-and-counter step of turn start, offering any card in this card's
			// current server root.
			Ability adv1 = CardDefinitionUtilities.Targets_CorpPicksOneOf(AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters).Instruction(), data=>data.SourceCard.Server.Root);
			adv1.Effects(data => { return new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget()); });
		}
	}
}
