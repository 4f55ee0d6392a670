/*
 * Card rules with two paid abilities: a click hosts a program or hardware from the grip face up on
 * this card, and one credit offers an install action for each hosted card plus a pass. The install
 * actions are built at resolution time by the local function, which checks turn history for
 * installs already made through this same ability and card.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class PaulesCafe : CardRules
	{
		public override void OnInstantiate()
		{
			AddPaidAbility(Costs.ONE_CLICK)
				.Description("Host 1 program or piece of hardware from your grip on this resource."	)
				.Instruction()
				.Targets_RunnerPicksOneOf(data => data.GameState.GetGripForRevealOrTrash().FindAll(ci => ci.IsProgramOrHardware))
				.Effects(data => new HostCardEffect(data.GetTarget(), data.SourceCard, false, CardState.FaceUp));

			AvailableAction[] PaulesCafeRTA(AbilityInvocationData data)
			{
				// True when this turn already holds an install made through this ability on this
				// card; the discount below is computed only when it is false.
				bool firstInstallOfTurn = data.GameState.TurnHistory.Any<InstallRecord>(ir =>
				                                                         ir.AbilityActivationSource != null &&
				                                                         ir.AbilityActivationSource.Ability ==
				                                                         data.SourceAbility &&
				                                                         ir.AbilityActivationSource.Data.SourceCard ==
				                                                         data.SourceCard);
				int discount = 0;
				if (!firstInstallOfTurn)
				{
					// Counts unique connection cards in the rig; with two such cards, each hosted
					// card is offered at 2 credits less.
					discount = data.GameState.Rig.Count(ci => ci.Info.IsUnique && ci.GetFinalSubtypes().Contains(Subtype.Connection));
				}

				// The pass action is appended after every install action, so the array holds only
				// a pass when nothing is hosted.
				return data.SourceCard.HostChildren.Select(ci => new AvailableAction()
			                                                {
				                                                Type = PlayerActionType.InstallRunner,
				                                                Card1 = ci,
				                                                CreditCostModifier = -discount,
			                                                }).Append(new AvailableAction()
			{
				Type = PlayerActionType.PassPriority
			}).ToArray();
			}

			AddPaidAbility(Costs.FromCredits(1))
				.Description("Install 1 hosted card. The first card you install this way during each of your turns costs 1{credit} less to install for each unique (♦) connection you have installed.")
				.Instruction()
				.ResolutionTimeActions(PaulesCafeRTA);
		}
	}
}
