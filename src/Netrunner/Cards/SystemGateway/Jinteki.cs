using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Newtonsoft.Json;
using UnityEngine;

namespace Netrunner.Cards.SystemGateway
{
	public class Ansel10 : CardRules
	{
		/// <summary>
		/// The last subroutine's steal ban covers every card, while its trash ban covers only
		/// Corp-side cards. Both last for the run.
		/// </summary>
		public override void OnInstantiate()
		{
			// Bioroid Break 1
			PaidAbility_BioroidBreak(1);

			// Subroutine: Trash 1 installed Runner card
			CardDefinitionUtilities.Targets_CorpPicksOneOf(
				AddSubroutineAbility("Trash 1 installed Runner card.").Instruction(), 
				(data) => data.GameState.Rig
			)
			.Effects((data) => new TrashEffect(data.GetTarget()));

			// Subroutine: You may install 1 card from HQ or Archives
			AddSubroutineAbility("You may install 1 card from HQ or Archives.")
			.Instruction()
			.ResolutionTimeActions(Ansel10RTA);

			// This offers every Corp-installable card from HQ and Archives, plus a pass so
			// installing stays optional. With nothing installable, pass is the only action.
			AvailableAction[] Ansel10RTA(AbilityInvocationData data)
			{
				var installableCards = new List<CardInstance>();
				installableCards.AddRange(
					data.GameState.HQ.Hand.Where(ci => ci.CorpInstallable)
					);
				installableCards.AddRange(
					data.GameState.Archives.Discard.Where(ci => ci.CorpInstallable)
				);

				return installableCards.Select(
					ci => new AvailableAction()
					{
						Type = PlayerActionType.InstallCorp,
						Card1 = ci
					}
				).Append(
					new AvailableAction()
					{
						Type = PlayerActionType.PassPriority,
					}
				).ToArray();
			}

			// Subroutine: The Runner cannot steal or trash Corp cards for the remainder of this run
			AddSubroutineAbility("The Runner cannot steal or trash Corp cards for the remainder of this run.")
			.Instruction()
			.Effects(
				(data) => new[]
				{
					new StateCreationEffect(
						new CannotStealState((pData) => true),
						RulesScope.Run
					),
					new StateCreationEffect(
						new CannotTrashState(
							(pData) => pData.CardToTrash.Info.Side == PlayerSide.Corporation
						),
						RulesScope.Run
					)
				}
			);
		}

	}

	public class Diviner : CardRules
	{
		public override void OnInstantiate()
		{
			// Subroutine: Do 1 net damage. If a card with an odd printed play or install cost is trashes this way, end the run.
			AddSubroutineAbility("Do 1 net damage. If a card with an odd printed play or install cost is trashes this way, end the run. (0 is not odd.)")
			.Instruction()
			.Effects(
				(data) => new DamageEffect(1, DamageType.Net)
			)
			.Instruction()
			.Effects(
				(data) => {
					// This reads the trash records from this ability's resolution history. A cost
					// of 0 is even, so only costs such as 1 or 3 end the run.
					if (!data.ResolutionHistory.Any<TrashRecord>(tr => tr.TrashedCard.Info.Cost % 2 == 1))
						return new RulesEffect[] {};
					else
						return new RulesEffect[] {new EndTheRunEffect()};
				}
			);
		}
		
	}

	public class Bran10 : CardRules
	{
		public override void OnInstantiate()
		{
			// Each ice from HQ or Archives is offered into this ice's own server, with all costs
			// ignored. The pass action keeps the install optional.
			AvailableAction[] Bran10RTA(AbilityInvocationData data)
			{
				var installableCards = new List<CardInstance>();
				installableCards.AddRange(
					data.GameState.HQ.Hand.Where(ci => ci.IsIce)
					);
				installableCards.AddRange(
					data.GameState.Archives.Discard.Where(ci => ci.IsIce)
				);

				// DestinationIndex is taken from this ice's position when the actions are built,
				// so the new ice lands directly inward of it.
				return installableCards.Select(
					ci => new AvailableAction()
					{
						Type = PlayerActionType.InstallCorp,
						Server = data.SourceCard.Server,
						Card1 = ci,
						DestinationIndex =  data.GameState.GetIceIndex(data.SourceCard), 
						IgnoreAllCosts = true
					}
				).Append(
					new AvailableAction()
					{
						Type = PlayerActionType.PassPriority,
					}
				).ToArray();
			}

			//BioRoid break 1
			PaidAbility_BioroidBreak(1);

			// Subroutine: Install directly inward from HQ or Arvchives at no cost
			AddSubroutineAbility("You may install 1 piece of ice from HQ or Archives directly inward from this ice, ignoring all costs.")
			.Instruction()
			.ResolutionTimeActions(Bran10RTA);

			// Sub: End the run
			Subroutine_EndTheRun();

			// Sub: End the run
			Subroutine_EndTheRun();
		}
	}
}
