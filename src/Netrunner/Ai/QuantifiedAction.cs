/*
 * Pairs an action model with a numeric value and the purposes it serves, in readonly fields;
 * adding a double yields a new instance with a shifted value, and ToString formats all three.
 */
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Ai {
    public class QuantifiedAction {
        public readonly AvailableActionModel Action;
        public readonly double Value;
        public readonly HashSet<For> Purposes;

        public QuantifiedAction(AvailableActionModel action, double value, HashSet<For> purposes)
        {
            Action = action;
            Value = value;
            Purposes = purposes;
        }

        // Overload the addition operator for QuantifiedAction
        public static QuantifiedAction operator +(QuantifiedAction current, double amount)
        {
            // The original is left untouched, but the new instance shares the same Purposes set
            // object.
            return new QuantifiedAction(current.Action, current.Value + amount, current.Purposes);
        }

        // Override ToString for debugging purposes
        public override string ToString()
        {
            return $"Action: {Action}, Value: {Value}, Purposes: {string.Join(", ", Purposes.Select(p => p.ToString()))}";
        }
    }
}
