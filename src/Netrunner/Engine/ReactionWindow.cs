/*
 * Holds the triggered abilities waiting in one reaction window. At construction they are split by
 * controller into the active player's list and the other player's list, and a snapshot of the full
 * list is kept for display. The active player holds priority until their list empties, then the
 * opponent. RemoveInstance and PassPriority shrink only the priority player's list. PostConvert
 * remaps all three lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
	internal class ReactionWindow : RulesStateMachine
	{

		private PlayerSide mActivePlayer;
		private List<AbilityActivation> mActivePlayerPendingTriggers;
		private List<AbilityActivation> mInactivePlayerPendingTriggers;

		public bool IsSubroutineWindow;

		public bool NeedsCheckpoint = false;
		public bool NeedsPostSubroutineCheckpoint = false;

		// This is technically fine since it should never change after construction...so
		//   just two separate lists
		private List<AbilityActivation> mInitialTriggers;

		protected override void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
			(converted as ReactionWindow).mActivePlayerPendingTriggers = context.GetAbilityActivationList(mActivePlayerPendingTriggers);
			(converted as ReactionWindow).mInactivePlayerPendingTriggers = context.GetAbilityActivationList(mInactivePlayerPendingTriggers);
			(converted as ReactionWindow).mInitialTriggers = context.GetAbilityActivationList(mInitialTriggers);
		}

		/// <summary>
		/// Any controller other than activePlayer, None included, lands in the inactive list.
		/// </summary>
		public ReactionWindow(PlayerSide activePlayer, List<AbilityActivation> pendingTriggers)
		{
			mActivePlayer = activePlayer;
			mActivePlayerPendingTriggers = pendingTriggers.Where(t => t.Controller == activePlayer).ToList();
			mInactivePlayerPendingTriggers = pendingTriggers.Where(t => t.Controller!=activePlayer).ToList();
			mInitialTriggers = pendingTriggers.ToList();
		}

		/// <summary>
		/// None means both lists are empty and nothing is left to resolve.
		/// </summary>
		public PlayerSide GetPriorityPlayer()
		{
			if (mActivePlayerPendingTriggers.Count>0)
			{
				return mActivePlayer;
			}
			else if (mInactivePlayerPendingTriggers.Count>0)
			{
				return mActivePlayer.GetOpponent();
			}
			return PlayerSide.None;
		}

		/// <summary>
		/// Returns the live list, not a copy, so a caller's removals change the window. With no
		/// priority player it returns the empty inactive list.
		/// </summary>
		public List<AbilityActivation> GetInstancesForPriorityPlayer()
		{
			if (GetPriorityPlayer()==mActivePlayer)
			{
				return mActivePlayerPendingTriggers;
			}
			return mInactivePlayerPendingTriggers;
		}

		/// <summary>
		/// An instance qualifies when three checks hold: its ability conditions, the
		/// MeetsHalfAssedNCIGSConditions check, and cost payability. Payability is tested only if
		/// the first instruction has a nested cost owed by the priority player. The
		/// non-short-circuit &amp; evaluates all three checks every time. Instructions must have at
		/// least one entry.
		/// </summary>
		public List<AbilityActivation> GetActivatableInstancesForPriorityPlayer()
		{
			IEnumerable<AbilityActivation> priorityPlayerInstances = GetInstancesForPriorityPlayer();
			List<AbilityActivation> ret = new List<AbilityActivation>();
			foreach (AbilityActivation instance in priorityPlayerInstances)
			{
				bool meetsNcigsConditions = instance.Ability.MeetsHalfAssedNCIGSConditions(instance.Data);
				bool costPayable = true;
				InstructionDefinition idef = instance.Ability.Instructions[0];
				if (idef.NestedCost!=null)
				{
					NestedCost nestedCost = idef.NestedCost.NestedCostGenerator(instance.Data);
					if (nestedCost.Side == GetPriorityPlayer())
					{
						costPayable = instance.Data.GameState.CanPayCosts(instance.Data.SourceCard, nestedCost.CostOptions, nestedCost.SpendingType, nestedCost.Side, instance.Ability, instance.Data);
					}
				}
				if (instance.Ability.MeetsAbilityConditions(instance.Data) & meetsNcigsConditions & costPayable)
				{
					ret.Add(instance);
				}
			}
			return ret;
		}

		public List<AbilityActivation> GetAllInstances()
		{
			return mInactivePlayerPendingTriggers.Concat(mActivePlayerPendingTriggers).ToList();
		}

		public void RemoveInstance(AbilityActivation instance)
		{
			// Fires when the instance is in the other player's list or was already removed.
			Asserts.True(GetInstancesForPriorityPlayer().Contains(instance),
				"Trying to remove a pending ConditionalAbilityInstance that is not pending");
			GetInstancesForPriorityPlayer().Remove(instance);
		}

		/// <summary>
		/// The clear drops every remaining trigger of that player, including mandatory ones whose
		/// conditions or costs are not met now. The assertion only checks the activatable ones.
		/// </summary>
		public void PassPriority()
		{
			Asserts.True(GetActivatableInstancesForPriorityPlayer().All(instance => instance.Optional),
				"Passing with mandatory triggers remaining");
			GetInstancesForPriorityPlayer().Clear();
		}

		public override string ToString()
		{
			IEnumerable<string> pendingTriggerNames = mActivePlayerPendingTriggers.Concat(mInactivePlayerPendingTriggers).Select(cai => cai.ToString());
			string pendingNameString = string.Join(",",pendingTriggerNames);
			string prefix = IsSubroutineWindow ? " (Subs)" : "";
			return string.Format("Reaction Window{0} (init: {1}): {2}", prefix, mInitialTriggers.Count, pendingNameString);
		}

		public void DestroyTriggersFromInactiveAbilities()
		{
			// Walks backwards so RemoveAt never shifts an unvisited entry past the index.
			for (int i = mActivePlayerPendingTriggers.Count-1; i >= 0; i--)
			{
				AbilityActivation cai = mActivePlayerPendingTriggers[i];
				if (!IsSourceAbilityActive(cai))
				{
					mActivePlayerPendingTriggers.RemoveAt(i);
				}
			}
			for (int i = mInactivePlayerPendingTriggers.Count - 1; i >= 0; i--)
			{
				AbilityActivation cai = mInactivePlayerPendingTriggers[i];
				if (!IsSourceAbilityActive(cai))
				{
					mInactivePlayerPendingTriggers.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Delayed and linked abilities count as active without asking the timing engine.
		/// </summary>
		private bool IsSourceAbilityActive(AbilityActivation activation)
		{
			if (activation.Ability.DelayedTriggerCreationData!=null)
			{
				return true;
			}
			if (activation.Ability.IsLinkedAbility)
			{
				return true;
			}

			if (activation.Data.TimingEngine.IsAbilityActive(activation.Data.SourceCard, activation.Ability))
			{
				return true;
			}

			return false;
		}
	}
}
