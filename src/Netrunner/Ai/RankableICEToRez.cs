/*
 * Mutable record for one ice card being ranked for a rez: printed and rez costs, knowledge,
 * position and synergy flags, and component scores beside a combined Value.
 */
using Netrunner.Engine;

namespace Netrunner.Ai {
    internal class RankableICEToRez {
        public CardInstance Card { get; set; }
        public int PrintedCost { get; set; }
        public int RezCost { get; set; }
        public bool KnownToRunner { get; set; }
        public bool IsInner { get; set; }
        public int MatchingEtrs { get; set; }
        public bool SynergyMatch { get; set; }
        public double ScoreValue { get; set; }
        public double CostValue { get; set; }
        public double ContentsValue { get; set; }
        public double Value { get; set; }
        public bool Expensive { get; set; }
    }
}
