/*
 * Accumulates the effects of one run path: runner click, credit, damage, tag and score changes,
 * credit modifications and a list of BFSNode entries. The constructor takes a snapshot of the
 * rezzes already made this turn and the titles in HQ hand; every other counter starts at zero.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Ai {
    public class RunPath {
        public int CardsRezzedThisTurn;
        public HashSet<string> HQHand;
        public int ModificationToCorpCredits;
        public int ModificationToRunnerCredits;
        public int RequiredStartingTrashBudget;
        public int RequiredStartingGripCount;
        public List<BFSNode> BFSNodes;
        public int Damage;
        public int RunnerClickChange;
        public int RunnerCreditChange;
        public int TagChange;
        public int RunnerScoreChange;


        public RunPath(CGameState gameState)
        {
            CardsRezzedThisTurn = gameState.TurnHistory.CountWhere<RezRecord>();
            // Titles go into a set, so two copies of one card count once.
            HQHand = gameState.HQ.Hand.Select(c => c.Info.Title).ToHashSet();
            BFSNodes = new List<BFSNode>();
            Damage = 0;
            RunnerClickChange = 0;
            RunnerCreditChange = 0;
            TagChange = 0;
            RunnerScoreChange = 0;
        }
    }
}
