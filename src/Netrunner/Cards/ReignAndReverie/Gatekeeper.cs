using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.ReignAndReverie
{
	public class Gatekeeper : CardRules
	{
		/// <summary>
		/// The draw count is chosen from 0 to 3 before agendas are targeted; up to 3 agendas from
		/// HQ or Archives are revealed, moved into R&amp;D, then R&amp;D is shuffled.
		/// </summary>
		public override void OnInstantiate()
		{
			//This card has +6 STR for the remainder of the turn the card is rezzed
			StaticAbility_ModifyOwnStrength(pData => RezzedThisTurn(pData.CardSource, pData.GameState) ? 6 : 0);
			//[Subroutine] Draw up to 3 cards.
			AddSubroutineAbility("Draw up to 3 cards. Reveal up to 3 agendas in HQ and/or Archives, then shuffle those agendas into R&D.")
				.Instruction().Choice("cards_to_draw", data => new NumericDecisionRequest() { Minimum = 0, Maximum = 3, DecidingPlayer = PlayerSide.Corporation })
				.Effects(data => new DrawCardsEffect(PlayerSide.Corporation, data.GetTypedDecision<NumericDecisionResponse>("cards_to_draw").Value))
				//Reveal up to 3 agendas in HQ and/or Archives, then shuffle them into R&D.
				.Instruction()
				.Targets(data => new TargetDefinition()
				{
					ChoosingPlayer = PlayerSide.Corporation,
					Min = 0,
					Max = 3,
					ValidTargets = data.GameState.HQ.Hand.Concat(data.GameState.Archives.Discard).Where(c => c.Info.Type == CardType.Agenda).ToList()
				})
				.Effects(data => new RulesEffect[] { new RevealEffect(PlayerSide.Corporation,data.GetTargetList()), new MoveCardsEffect(data.GetTargetList(), CardInstanceZoneType.RnD), new ShuffleEffect(CardInstanceZoneType.RnD)});
			
			//[Subroutine] End the run.
			Subroutine_EndTheRun();
		}

		/// <summary>
		/// True if any rez record this turn names this card, so the +6 lasts until the turn ends
		/// and is 0 afterwards.
		/// </summary>
		private static bool RezzedThisTurn(CardInstance card, CGameState gameState)
		{
			return gameState.TurnHistory.Any<RezRecord>(r => r.RezzedCard == card);
		}
	}
}
