/*
 * Loads 3 power counters on install and offers an access-time paid ability. It spends one counter
 * plus credits equal to the accessed card's printed cost, paid only from stealth cards, to trash
 * that card.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class Lampades : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCounters(EventTrigger.OnInstall, 3, CounterType.Power);

            AddPaidAbility(Costs.ONE_POWER_COUNTER)
                .AbilityCondition(data =>
                {
                    // Blocks the ability while an agenda is being accessed; with no accessed card
                    // the condition passes and the dynamic cost falls back to 0.
                    var accessed = data.GameState.AccessedCard;
                    return accessed == null || accessed.Info?.Type != CardType.Agenda;
                })
                .Description("Hosted power counter, pay the printed rez or play cost of the card you are accessing: Trash that card. Spend credits only from stealth cards to use this ability.")
                .Access()
                .DynamicCreditCost(gs => gs.AccessedCard?.Info.Cost ?? 0)
                .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth))
                .Instruction()
                .Effects(data => new TrashEffect(data.GameState.AccessedCard));
        }
    }
}
