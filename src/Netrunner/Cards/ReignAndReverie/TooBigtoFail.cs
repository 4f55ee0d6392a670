using Netrunner.Engine;

namespace Netrunner.Cards.ReignAndReverie
{
	public class TooBigtoFail : CardRules
	{
		/// <summary>
		/// The check is strict: at exactly 10 credits the operation cannot be played.
		/// </summary>
		public override void OnInstantiate()
		{
			//You may play this operation only when the Corp has less than 10{credit}.

			AddPlayCondition(data => data.GameState.CorpCredits < 10);
			//Gain 7{credit}. Receive 1 bad publicity

			AddPlayAbility().Instruction().Effects(data => new RulesEffect[] { new GainCreditsEffect(PlayerSide.Corporation, 7), new BadPublicityEffect(1) });
		}
	}
}
