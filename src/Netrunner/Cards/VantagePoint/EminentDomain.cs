/*
 * Gives two routes that install a Corp card, try to rez it, and reveal it if it stays unrezzed.
 * While the card is in HQ, paying a click, a credit and trashing it installs a card from HQ with a
 * 5-credit discount shared across install and rez. When it is scored, an optional search of the
 * deck installs and rezzes a card at no cost. Each chain passes its card between instructions
 * through data keys, so later steps are skipped when an earlier step stored null.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
	public class EminentDomain : CardRules
	{
		public override void OnInstantiate()
		{
			var paidAbility = AddPaidAbility(new Costs { TrashThis = true, Clicks = 1, Credits = 1 })
				.ActiveInZone(CardInstanceZoneType.HQ)
				.Instruction()
				.ResolutionTimeActions(PaidAbilityInstallRTA);
			paidAbility.OnRta((data, actionTaken) =>
			{
				data.Store("pa_installed", actionTaken?.Card1);
				// The rez keeps what the install did not use, floored at zero: a total of 5 with 2
				// spent on the install leaves 3, and 7 spent would leave 0.
				int discount = Math.Max(0, actionTaken?.InstallRezTotalDiscount ?? 0);
				discount = Math.Max(0, discount - Math.Max(0, actionTaken?.InstallDiscountAmount ?? 0));
				data.Store("pa_rez_discount", discount);
			});
			// Skipped when no install was taken, since OnRta then stored a null Card1.
			paidAbility.Instruction()
				.InstructionCondition((data) => data.Retrieve<CardInstance>("pa_installed") != null)
				.ResolutionTimeActions((data) =>
				{
					var installed = data.Retrieve<CardInstance>("pa_installed")!;
					int discount = data.Retrieve<int>("pa_rez_discount");
					return new AvailableAction[]
					{
						new AvailableAction
						{
							Type = PlayerActionType.Rez,
							Card1 = installed,
							CreditCostModifier = -discount,
						}
					};
				})
				.OnRta((data, actionTaken) =>
				{
					CardInstance? rezzed = actionTaken?.Card1;
					// Stores the card only if it really ended up rezzed, otherwise null.
					data.Store("pa_rezzed", (rezzed?.IsRezzed ?? false) ? rezzed : null);
				});
			// Checks the card's own IsRezzed, so a declined or failed rez leads to a reveal.
			paidAbility.Instruction()
				.InstructionCondition((data) => 
				{
					var installed = data.Retrieve<CardInstance>("pa_installed");
					return (installed != null) && !installed.IsRezzed;
				})
		 		.Effects((data) =>
				{
					var installedCard = data.Retrieve<CardInstance>("pa_installed")!;
					return new RevealEffect(PlayerSide.Corporation, installedCard);
				});
			
			// Optional, so the whole search, install and rez sequence can be declined.
			var ability = AddTriggeredAbility(EventTrigger.OnScore).Optional();
			ability.Instruction_SearchDeckForOneCard((data, card) => card.CorpInstallable)
				.ResolutionTimeActions(ScoredInstallRTA)
				.OnRta((data, actionTaken) =>
				{
					data.Store("sc_installed", actionTaken?.Card1);
				});
			ability.Instruction()
				.InstructionCondition((data) =>
				{
					var installed = data.Retrieve<CardInstance>("sc_installed");
					// Non-rezzable types skip the rez step, stay unrezzed, and are revealed by the
					// next instruction.
					return (installed != null) && installed.IsRezzableType;
				})
				.ResolutionTimeActions((data) =>
				{
					var installed = data.Retrieve<CardInstance>("sc_installed")!;
					return new AvailableAction[] 
					{ 
						new AvailableAction
						{ 
							Type = PlayerActionType.Rez, 
							Card1 = installed, 
							IgnoreAllCosts = true,
						} 
					};
				})
				.OnRta((data, actionTaken) =>
				{
					CardInstance? rezzed = actionTaken?.Card1;
					data.Store("sc_rezzed", (rezzed?.IsRezzed ?? false) ? rezzed : null);
				});
			ability.Instruction()
				.InstructionCondition((data) => 
				{
					var installed = data.Retrieve<CardInstance>("sc_installed");
					return (installed != null) && !installed.IsRezzed;
				})
		 		.Effects((data) =>
				{
					var installedCard = data.Retrieve<CardInstance>("sc_installed")!;
					return new RevealEffect(PlayerSide.Corporation, installedCard);
				});
		}

		/// <summary>
		/// Offers one install per installable HQ card, each with a combined install and rez
		/// discount of 5; with none installable the array is empty.
		/// </summary>
		AvailableAction[] PaidAbilityInstallRTA(AbilityInvocationData data)
		{
			return data.GameState.HQ.Hand
				.Where((ci) => ci.CorpInstallable)
				.Select((ci) => new AvailableAction() 
				{ 
					Type = PlayerActionType.InstallCorp, 
					Card1 = ci,
					InstallRezTotalDiscount = 5,
				})
				.ToArray();
		}

		AvailableAction[] ScoredInstallRTA(AbilityInvocationData data)
		{
			// When the search found nothing, no install is offered and the following steps see a
			// null card.
			var card = data.SearchedCards.SingleOrDefault();
			if(card == null)
			{
				return Array.Empty<AvailableAction>();
			}
			return new AvailableAction[]
			{
				new AvailableAction()
				{
					Type = PlayerActionType.InstallCorp,
					Card1 = card,
					IgnoreAllCosts = true,
				}
			};
		}
	}
}
