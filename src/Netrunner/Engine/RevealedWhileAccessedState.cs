namespace Netrunner.Engine
{
    /// <summary>
    /// The owner is revealed while it is being accessed (e.g. Snare!)
    /// </summary>
    public class RevealedWhileAccessedState : StateEffect
    {
        public override bool IsRevealed(CardInstance card)
        {
            // Reveals only the owner, and only while the owner is the card currently being
            // accessed.
            return card == this.Owner && this.GameState.AccessedCard == card;
        }
    }
}
