/*
 * Holds one player's auto-pass preferences and works out, for each kind of rez window, whether
 * play should stop there. Each Calculate method returns its matching StopTo field unless full
 * control mode is on, in which case it returns Bluff for every window whatever that field holds.
 */
namespace Netrunner.Client
{
    public class AutoPassSettings
    {
		public bool FullControlAlways = false;
		public bool FullControlUntilNextPAWOrActionWindow = false;

		public StopType CalculateStopToRezDuringInitiation()
		{
			if (!IsInFullControlMode())
			{
				return StopToRezDuringInitiation;
			}
			return StopType.Bluff;
		}

		public StopType CalculateStopToRezIceWhenApproaching()
		{
			if (!IsInFullControlMode())
			{
				return StopToRezIceWhenApproaching;
			}
			return StopType.Bluff;
		}

		public StopType CalculateStopToRezServerCardWhenApproachingIce()
		{
			if (!IsInFullControlMode())
			{
				return StopToRezServerCardWhenApproaching;
			}
			return StopType.Bluff;
		}

		public StopType CalculateStopToRezAtStartOfTurn()
		{
			if (!IsInFullControlMode())
			{
				return StopToRezAtStartOfTurn;
			}
			return StopType.Bluff;
		}

		public StopType CalculateStopToRezBeforeAccess()
		{
			if (!IsInFullControlMode())
			{
				return StopToRezBeforeAccess;
			}
			return StopType.Bluff;
		}

		/// <summary>
		/// Either flag turns full control on. The Calculate methods check this first, so while it
		/// is on the per-window StopTo fields are ignored.
		/// </summary>
		public bool IsInFullControlMode()
		{
			return FullControlAlways || FullControlUntilNextPAWOrActionWindow;
		}

		public bool StopAtNextRezWindow = false;

		public StopType StopToRezDuringInitiation = StopType.Bluff;
		public StopType StopToRezIceWhenApproaching = StopType.Bluff;
		public StopType StopToRezAtStartOfTurn = StopType.Bluff;
		public StopType StopToRezBeforeAccess = StopType.IfPossible;

		/// <summary>
		/// Has no initializer, so it starts at the StopType enum's zero value rather than being set
		/// explicitly like the fields above it.
		/// </summary>
		public StopType StopToRezServerCardWhenApproaching;

		public bool AutoselectCreditSpending = true;

		public bool AlwaysStopToRezNewInstall = true;
		public bool PromptForInstallTrashWhenNotRequired = false;

		public AutoTriggerType AutoTriggerType = AutoTriggerType.Always;
		public bool AutomaticallyUseAssumedTriggers = true;

		public bool PassRunnerEncounterWindowWhenAllSubsBroken = true;
    }
}
