/*
 * Extension helpers for the AI: one counts a card's final subroutines, the other returns the
 * card's printed cost.
 */
using Netrunner.Engine;

namespace Netrunner.Ai
{
    public static class CardInstanceAiExtensions
    {
        public static int GetSubroutineEncounterCount(this CardInstance card)
        {
            return card.GetFinalSubroutines().Count;
        }

        public static int GetPrintedValue(this CardInstance card)
        {
            return card.Info.Cost;
        }
    }
}
