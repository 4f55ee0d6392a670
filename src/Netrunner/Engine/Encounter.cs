/*
 * Holds the state of one ice encounter in a run, with a pending-checkpoint flag and the set of
 * broken subroutines. PostConvert remaps the run and the ice. The broken set becomes a new HashSet
 * holding the same Ability objects.
 */
using System.Collections.Generic;

namespace Netrunner.Engine
{
	public class Encounter : RulesStateMachine
	{
		public Run SourceRun;
		public CardInstance EncounteredIce;

		public EncounterState State;

		public bool NeedsCheckpoint = false;

		public HashSet<Ability> BrokenSubroutines = new HashSet<Ability>();

		protected override void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
			(converted as Encounter).SourceRun = context.GetRulesStateMachine<Run>(SourceRun);
			(converted as Encounter).BrokenSubroutines = new HashSet<Ability>(BrokenSubroutines);
			(converted as Encounter).EncounteredIce = context.GetCardInstance(EncounteredIce);
		}

		public override string ToString()
		{
			return string.Format("Encounter: {0} - {1}", EncounteredIce, State);
		}

	}
}
