/*
 * Keeps totals from completed turns for the AI. AddTurn counts a turn and scans the given history:
 * it pairs run start and end records into RunRecords, counts ice passes per server and notes the
 * turn each card was installed. The three query methods look these totals up by InstanceID and
 * return 0 where nothing was recorded.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Ai {
    public class StrategyStateCache {
        private int mTurns;
        private readonly List<RunRecord> mRuns;
        /// <summary>
        /// Keyed by server InstanceID; the value is the number of passes recorded for that server.
        /// </summary>
        private readonly Dictionary<int, int> mIcePassed;
        /// <summary>
        /// Keyed by card InstanceID; the value is the zero-based turn of the card's latest recorded
        /// install.
        /// </summary>
        private readonly Dictionary<int, int> mInstallTurns;

        /// <summary>
        /// The the AI Player keeps track of things throughout the game.
        /// </summary>
        public StrategyStateCache(){
            mTurns = 0;
            mRuns = new List<RunRecord>();
            mIcePassed = new Dictionary<int, int>();
            mInstallTurns = new Dictionary<int, int>();
        }

        public int Turns => mTurns;

        // The following functions are specific to where this cache will be used.
        public int AddTurn(History history)
        {
            mTurns++;
            // A run still open when the history ends is dropped, since this local goes out of
            // scope.
            RunRecord currentRunRecord = null;
            // Each call adds every completed run it sees, so passing overlapping histories counts
            // runs twice; records of other types are ignored.
            foreach (HistoricalRecord record in history.OfType<HistoricalRecord>()) {
                switch (record) {
                    case RunStartRecord runStartRecord: {
                        if (currentRunRecord != null) {
                            throw new System.Exception("Started a run during a run??");
                        }
                        currentRunRecord = new RunRecord {
                            InitialServer = runStartRecord.InitialTarget
                        };
                        continue;
                    }
                    case RunEndRecord runEndRecord: {
                        if (currentRunRecord == null) {
                            throw new System.Exception("Ended a run when one hasn't started yet??");
                        }
                        currentRunRecord.FinalServer = runEndRecord.FinalTarget;
                        currentRunRecord.SuccessState = runEndRecord.SuccessState;
                        mRuns.Add(currentRunRecord);
                        currentRunRecord = null;
                        continue;
                    }
                    // A missing key reads as 0, so the first pass for a server stores 1.
                    case IcePassedRecord icePassedRecord:
                        // Must check incase exists!
                        mIcePassed[icePassedRecord.Server.InstanceID] = mIcePassed.GetValueOrDefault(icePassedRecord.Server.InstanceID) + 1;
                        continue;
                    case InstallRecord installRecord:
                        // mTurns was already incremented, so installs in the first call are stored
                        // as turn 0; a reinstall overwrites the earlier turn.
                        mInstallTurns[installRecord.InstalledCard.InstanceID] = mTurns - 1;
                        continue;
                }
            }
            return mTurns;
        }

        public int GetCountIcePassedProtectingServer(Server server)
        {
            return mIcePassed.GetValueOrDefault(server.InstanceID);
        }

        public int GetTurnCardWasInstalled(CardInstance card)
        {
            // Also returns 0 for a card with no record, the same value as an install in the first
            // counted turn.
            return mInstallTurns.GetValueOrDefault(card.InstanceID);
        }

        public int GetSuccessfulRunsWithInitialServer(Server initialServer)
        {
            // Matches on the run's initial target, not where it ended, and counts only Successful
            // runs.
            return mRuns.Count(r => r.InitialServer.InstanceID == initialServer.InstanceID && r.SuccessState == RunSuccessState.Successful);
        }
    }
}
