/*
 * Defines an agenda that places 3 agenda counters on itself when scored. Each counter plus a click
 * can later be spent to gain 2 clicks, which also forbids advancing cards for the rest of the
 * turn.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class EfficiencyCommittee : CardRules
        {
            public override void OnInstantiate()
            {
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnScore })
                   .Instruction()
                   .Effects((data) => new PlaceAgendaCounterEffect(3));
                AddPaidAbility(new Costs()
                    {
                        Clicks = 1,
                        AgendaCounters = 1,
                    })
                    .Description("Gain Click, Click. You cannot advance cards for the remainder of this turn.")
                    .Instruction()
                    .Effects((data) => new RulesEffect[] {
                        new GainClicksEffect(PlayerSide.Corporation, 2),
                        new StateCreationEffect(new CannotAdvanceCardsState(), RulesScope.Turn)});
            }
        }
    }
}
