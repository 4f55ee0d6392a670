/*
 * Plays as a run on any server after revealing the Runner's top stack card, placing credits equal
 * to its cost on this card, then moving the top card to the grip.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun
{
	public class Concerto : CardRules
	{
		public override void OnInstantiate()
		{
			CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility().Instruction().Effects(data =>
			{
				var topCard = data.GameState.StackTop(1).FirstOrDefault();
				// With an empty stack nothing is revealed and no credits are placed; for example,
				// a top card costing 3 puts 3 credits here.
				if (topCard == null)
					return new RulesEffect[0];
				int cost = topCard.Info.Cost;
				return new RulesEffect[] { new RevealEffect(PlayerSide.Runner, data.GameState.StackTop(1)), new PlaceCreditsOnCardEffect(cost, data.SourceCard) };
			}).Instruction().Effects(data => new MoveCardsEffect(data.GameState.StackTop(1), CardInstanceZoneType.Grip, false)));
			// Credits hosted here can pay for expenditures only while a run is in progress.
			AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.GameState.RunState != RunState.None));
		}
	}
}
