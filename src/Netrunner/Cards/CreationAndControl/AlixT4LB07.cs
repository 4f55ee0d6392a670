/*
 * Defines a Corp card that gains a power counter each time another Corp card is installed.
 * Spending a click and trashing it cashes those counters out for credits.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class AlixT4LB07 : CardRules
        {
            public override void OnInstantiate()
            {
                var ability = AddPaidAbility(new Costs()
                {
                    Clicks = 1,
                    TrashThis = true
                })
                    .Description("Gain 2{credit} for each power counter on Alix T4LB07.")
                    .Instruction();
                // The credit amount is twice the source card's power counters. For example, 3
                // counters give 2 * 3 = 6 credits, and 0 counters give none.
                ability.Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 2 * data.SourceCard.PowerCounters));
                CardDefinitionUtilities.Instruction_PlaceCountersOnThis(
                    AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnOtherCorpCardInstalled }),
                    CounterType.Power,
                    1);
            }
        }
    }
}
