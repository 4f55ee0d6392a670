/*
 * Card rules that cut this card's own cost by 2 once the turn history shows a successful HQ run,
 * load it with 4 credits on install, trash it when those credits run out, and let its hosted
 * credits be spent only while a run is in progress.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class PenumbralToolkit : CardRules
	{
		public override void OnInstantiate()
		{
			AddStaticAbility_AlwaysActive(card =>
			                              {
				                              return new ModifyCardCostState(pd =>
				                              {
					                              if (pd.CardSource == pd.CardToModify &&
					                                  pd.GameState.TurnHistory.SuccessfulHQRun())
					                              {
						                              return -2;
					                              }

					                              return 0;
				                              });
				                              });
			LoadCredits(EventTrigger.OnInstall, 4);
			WhenCreditsEmpty_Trash();
			AddStaticAbility(card =>
			                 {
				                 return new HostedCreditsCanPayForExpenditureState_TypeOnly(pData =>
				                 {
					                 return pData.GameState.RunState != RunState.None;
				                 });
				                 });
		}
	}
}
