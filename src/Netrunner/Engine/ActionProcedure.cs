/*
 * Holds the working state of one action being carried out: the chosen action and its player, any
 * access action, prechosen target, install trashes, play abilities, cost options, computed cost
 * and the zone played from. PostConvert remaps the card and action references.
 */
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
	public class ActionProcedure : RulesStateMachine
	{
		public ActionProcedureState ActionProcedureState;
		public AvailableAction PendingAction = null;
		public PlayerSide PendingActionPlayer;
		public AccessAction? PendingAccessAction = null;
		public CardInstance PendingPrechosenTarget = null;
		public List<CardInstance> PendingInstallTrashes = new List<CardInstance>();

		public List<Ability> PendingPlayAbilities = null;

		public List<Costs> CostOptions = new List<Costs>();

		public Costs ComputedCost = new Costs();

		public CardInstanceZoneType PlayedFromZone = CardInstanceZoneType.None;

		protected override void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
			ActionProcedure converted_ = converted as ActionProcedure;
			converted_.PendingAction = PendingAction?.Convert(context);
			converted_.PendingInstallTrashes = context.GetCardInstanceList(PendingInstallTrashes);
			converted_.PendingPrechosenTarget = context.GetCardInstance(PendingPrechosenTarget);
			converted_.ComputedCost = ComputedCost;
			// The ?. keeps a null EffectCosts null; otherwise the copy gets its own list made by
			// ToList.
			converted_.ComputedCost.EffectCosts = ComputedCost.EffectCosts?.ToList();
		}
	}
}
