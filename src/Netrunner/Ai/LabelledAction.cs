using Netrunner.Protocol;

namespace Netrunner.Ai {
    /// <summary>
    /// An action together with its priority label and optional free-text details.
    /// </summary>
    public class LabelledAction {
        public AvailableActionModel Action;
        public ActionPriorityLabel Label;
        public string Details;

        /// <summary>
        /// A label for an AI action, sorting it into a priority level.
        /// </summary>
        /// <param name="action">The action being labelled</param>
        /// <param name="label">The action's priority level</param>
        /// <param name="details">Extra details if relevant</param>
        public LabelledAction(AvailableActionModel action, ActionPriorityLabel label, string details = "")
        {
            Action = action;
            Label = label;
            // When the caller omits details, this is an empty string rather than null.
            Details = details;
        }
    }
}
