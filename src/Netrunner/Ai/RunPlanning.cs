/*
 * Pairs a run target server with its potential and a run-to-tax flag.
 */
using Netrunner.Engine;

namespace Netrunner.Ai {
    public class RunPlanning {
        public double Potential;
        public Server Server;
        public bool IsRunToTax = false;
    }
}
