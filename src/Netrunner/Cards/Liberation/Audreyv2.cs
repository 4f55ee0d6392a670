/*
 * An icebreaker that gains a virus counter whenever the Runner trashes the card being accessed. It
 * spends those counters on its break ability, and its pump is paid by trashing a card from the
 * grip.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        /// <summary>Audrey v2.0 (Liberation 009)</summary>
        public class Audreyv2 : CardRules
        {
            public override void OnInstantiate()
            {
                // Both trigger conditions must hold: the trashed card is the one being accessed,
                // and the Runner did the trashing.
                AddTriggeredAbility(EventTrigger.OnOtherTrashed)
                    .TriggerCondition(data => data.TriggerParameters.OriginalCard == data.GameState.AccessedCard)
                    .TriggerCondition(data => data.TriggerParameters.IsTrashBySide(PlayerSide.Runner))
                    .Instruction_PlaceCountersOnThis(CounterType.Virus, 1);

                // Each use of the break ability costs one virus counter, so it cannot be used
                // without counters.
                StandardIcebreakingAbility(new Costs { VirusCounters = 1 }, 2);
                // The choosable cards come from GetGripForRevealOrTrash, and AsCosts turns the
                // effect cost into a cost for the pump.
                var pumpCost = Costs.EffectCost.Trash(1, gs => gs.GetGripForRevealOrTrash(), "Trash 1 card from your grip").AsCosts();
                StandardPumpAbility(pumpCost, 3, RulesScope.Encounter);
            }
        }
    }
}
