using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Bukhgalter
    /// * Icebreaker {str 1} {PointValues 2}
    /// Untranslated text from reference DB:  
    /// ? [Credit]: +1 [Str] until the end of their run, or ? [Credit]: +1 [Str] until the end of the run. Gain 2[credit] if this
    /// ability broke all subroutines on a piece of Sentry ice (one time per turn).
    /// To translate:
    /// ? [credit]: +1 [Str] until the end of the encounter, or? [Credit]: +1 [Str] until the end of the encounter. After this breaks all
    /// subroutines on a Sentry, gain 2[credit] (once per turn).
    /// ? [credit]: Break 1 Sentry Subroutine
    /// </summary>
    public class Bukhgalter : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, new[] { Subtype.Sentry });
            StandardPumpAbility(1, 1);
            // This trigger does not check for Sentry. The 2 credits rely on the break ability
            // above only breaking Sentry subroutines, and on the helper allowing one gain per
            // turn.
            AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                .TriggerCondition_FirstTimeCardFullyBrokeIceThisTurn()
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2));
        }
    }
}
