using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Makler
    /// * Icebreaker {str 1} {PointValues 2}
    /// Untranslated text from reference DB:  
    /// ? [Credit]: +2 [Str] for the remainder of the run. ? [Credit]: Break 2 Barrier subroutines. Gain 2[
    /// To translate:
    /// ? [credit]: +2 [Str] for the remainder of the run. ? [credit]: Break X Barrier subroutines.
    /// </summary>
    public class Makler : CardRules
    {
        public override void OnInstantiate()
        {
            // Break and pump both use 2 and 2, matching 2 Barrier subroutines and +2 strength in
            // the card text.
            StandardIcebreakingAbility(2, 2, new[] { Subtype.Barrier });
            StandardPumpAbility(2, 2);
            AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                .TriggerCondition_FirstTimeCardFullyBrokeIceThisTurn()
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
