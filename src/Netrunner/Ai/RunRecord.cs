using Netrunner.Engine;

namespace Netrunner.Ai {
    /** Used by the runner to record information about a run as it's happening */
    public class RunRecord {
        /// <summary>
        /// Initial and final server are stored separately; nothing here makes them equal.
        /// </summary>
        public Server InitialServer;
        public Server FinalServer;
        public RunSuccessState SuccessState;
    }
}
