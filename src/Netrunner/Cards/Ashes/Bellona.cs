using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Bellona
    /// * Agenda {PointValues 3}
    /// Untranslated text from reference DB:  
    /// As an additional cost to steal this agenda, the Runner must pay 5 [Credit].When you score this agenda, gain 5 [Credit].
    /// Template:
    /// As an additional cost to steal this agenda, the runner must pay XXX2[Credit]. When you score this agenda, gain XXX3[Credit].
    /// </summary>
    public class Bellona : CardRules
    {
        public override void OnInstantiate()
        {
            // Charged only when the Runner steals this agenda, on top of the steal itself; scoring
            // it never asks for this cost.
            AddAdditionalCost("As an additional cost to steal this agenda, the Runner must pay 5{credit}.", SpendingType.Steal, Costs.FromCredits(5));
            // On score the Corporation gains 5 credits.
            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 5));
        }
    }
}
