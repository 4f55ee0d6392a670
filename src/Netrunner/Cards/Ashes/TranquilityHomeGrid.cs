/*
 * Corp upgrade that can go only in a remote server, or with no target given. When another card
 * that can sit in a root is installed into this same server, it offers the Corp a choice of 2
 * credits or 1 card. It fires only while this turn's history holds no install record of a
 * root-capable card into this server.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
	public class TranquilityHomeGrid : CardRules
	{
		public override bool CanInstall(Server target)
		{
			// A null target passes alongside any remote server; a central server returns false.
			return target is RemoteServer || target == null;
		}

		/// <summary>
		/// Minimum and Maximum of 1 guarantee exactly one chosen index. Index 0 maps to gaining
		/// credits and any other index to drawing, so the Options order decides the outcome.
		/// </summary>
		public override void OnInstantiate()
		{
			//Whenever you install another card in this server's root - Gain 2{credit} or draw 1 card.
			AddTriggeredAbility(EventTrigger.OnOtherCorpCardInstalled)
				.TriggerCondition(data => data.TriggerParameters.SubjectCard.Server == data.SourceCard.Server 
					&& data.TriggerParameters.SubjectCard.CanBeInRoot
					&& data.GameState.TurnHistory.None<InstallRecord>(ir => ir.TargetServer == data.SourceCard.Server && ir.InstalledCard.CanBeInRoot))
				.Instruction()
				.Choice("TranquilityHomeGridChoice", data => new SelectSimpleOptionRequest()
				{
					DecidingPlayer = PlayerSide.Corporation,
					Minimum = 1,
					Maximum = 1,
					Options = new List<string>() { "Gain 2{credit}", "Draw 1 card" },
					EnabledOptions = new List<bool>() { true, true },
				})
				.Effects(data => (data.DecisionResponses["TranquilityHomeGridChoice"] as SelectSimpleOptionResponse).ChosenIndices[0] == 0 ?
				new RulesEffect[] { new GainCreditsEffect(PlayerSide.Corporation, 2) }
				: new RulesEffect[] { new DrawCardsEffect(PlayerSide.Corporation, 1) });
		}
	}
}
