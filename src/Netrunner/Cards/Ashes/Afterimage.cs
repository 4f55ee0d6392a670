/*
 * Sets up a Sentry breaker. Once per turn, it can optionally bypass encountered Sentry ice for 2
 * credits from Stealth sources. It also has a standard Sentry break ability and a pump whose
 * credits must also come from Stealth cards.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// 
    /// * Program: Icebreaker {strength 2} {PointValues 3} {runlc} Persistent
    /// Break up to 2 Sentry subroutines on Stealth icebreakers.
    /// 
    /// </summary>
    public class Afterimage : CardRules
    {
        public override void OnInstantiate()
        {
            // The trigger fires on any other encountered card, but its condition limits it to
            // Sentry subjects. The credit restriction attaches to the once-per-turn trigger before
            // the 2-credit nested cost wraps it.
            CardDefinitionUtilities.Instructions_NestedCostCredits_Effect(
                CardDefinitionUtilities.OncePerTurn(
                    AddTriggeredAbility(EventTrigger.OnOtherEncountered)
                        .Optional())
                    .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth))
                    .TriggerCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Sentry)),
                2,
                data => new BypassEffect());

            StandardIcebreakingAbility(1, 2, new[] { Subtype.Sentry });
            StandardPumpAbility(1, 2)
                .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth));
        }
    }
}
