namespace Netrunner.Engine
{
    /// <summary>
    /// A cost paid on top of the usual cost of the given spending type (e.g. "As an additional cost to steal...")
    /// </summary>
    public class AdditionalCost
    {
        public string Text;
        public SpendingType mType;
        public Costs Costs_New;

        /// <summary>
        /// The costs are stored as given. mType says which payment they are added to.
        /// </summary>
        public AdditionalCost(string text, SpendingType type, Costs costs)
        {
            Text = text;
            mType = type;
            Costs_New = costs;
        }
    }

    /// <summary>
    /// Offers one more cost option for the given spending type: the usual cost combined with these costs
    /// (negative values take away from the usual cost)
    /// </summary>
    public class AlternativeCost
    {
        public string Text;
        public SpendingType Type;
        public Costs Costs;

        /// <summary>
        /// The costs are stored as given, negative values included.
        /// </summary>
        public AlternativeCost(string text, SpendingType type, Costs costs)
        {
            Text = text;
            Type = type;
            Costs = costs;
        }
    }
}
