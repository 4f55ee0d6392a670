using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class LetheiaNisei : CardRules
	{
		/// <summary>
		/// The psi game fires only if this run has no earlier approach record; the trash-and-move
		/// happens only when bids differ and the trash cost is paid.
		/// </summary>
		public override void OnInstantiate()
		{
			//When the Runner approaches this server for the first time on their run - Play a psi game.
			CardDefinitionUtilities.TriggerCondition_RunOnThisServer(AddTriggeredAbility(EventTrigger.OnServerApproached)).TriggerCondition(data => { return data.GameState.TurnHistory.None<ServerApproachedRecord>(r => r.Run == data.TimingEngine.GetTopRunStructureOrNull()); }).Instruction().Effects(data => { return new PsiEffect(); });
			//If the bids differ, you may trash this card to move the Runner to the outermost position of this server. The Runner may then jack out.
			CardDefinitionUtilities.Instruction_RunnerMayJackOut(CardDefinitionUtilities.Instruction_NestedCost(TriggeredAbility_ThisCard_PsiDifferent(), data=>Costs.TRASH).IfPaid().Instruction().Effects(data=>new MoveToOutermostPositionOfServerEffect(data.GameState.CurrentServer)));
		}
	}
}
