/*
 * Defines a subroutine synergy as a fixed set of favoured subtypes plus a set of acceptable
 * EtrCertainty values. The constructor deduplicates both and requires each to hold at least one
 * element.
 */
using Netrunner.Ai;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Ai {
    public class SubroutineSynergy {
        public List<Subtype> FavouredSubtypes { get; }
        public List<StrategySubroutineSelector.EtrCertainty> AcceptableEtrs { get; }

        public SubroutineSynergy(IEnumerable<Subtype> favouredSubtypes, IEnumerable<StrategySubroutineSelector.EtrCertainty> acceptableEtrs)
        {
            // Distinct drops repeats, e.g. [A, A, B] becomes [A, B]; a null argument stays null
            // through the ?. and throws below.
            List<Subtype> favouredSubtypesList = favouredSubtypes?.Distinct().ToList();
            if (favouredSubtypesList == null) {
                throw new ArgumentException("Favoured subtypes must not be null or empty.");
            }
            FavouredSubtypes = favouredSubtypesList;

            List<StrategySubroutineSelector.EtrCertainty> acceptableEtrsList = acceptableEtrs?.Distinct().ToList();
            if (acceptableEtrsList == null) {
                throw new ArgumentException("Acceptable ETR certainties must not be null or empty.");
            }
            AcceptableEtrs = acceptableEtrsList;

            // Emptiness is checked only after both null checks, so a null favoured list throws
            // first even when the other list is empty.
            if (FavouredSubtypes.Count == 0 || AcceptableEtrs.Count == 0) {
                throw new ArgumentException("Both lists must contain at least one element.");
            }
        }
    }
}
