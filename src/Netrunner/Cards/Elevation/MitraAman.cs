/*
 * When another card in this card's server is approached, the Corporation may trash this card and
 * then pick exactly one mode: gain 3 credits, or gain 3 credits and swap the approached card with
 * an ICE from Archives or HQ.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        /// <summary>Mitra Aman (Elevation 081)</summary>
        public class MitraAman : CardRules
        {
            public override void OnInstantiate()
            {
                // The trigger compares servers, so approaches elsewhere are ignored. Both modes
                // exist only after the trash is paid. The swap mode's targets pool the discard
                // pile of Archives and the HQ hand, filtered to ICE. The chosen target is passed
                // to SwapCardLocationsEffect along with the approached card, so the two trade
                // places.
                AddTriggeredAbility(EventTrigger.OnOtherApproached)
                    .TriggerCondition(data => data.TriggerParameters.SubjectCard.Server == data.SourceCard.Server)
                    .Instruction_NestedCost(data => Costs.TRASH)
                    .IfPaid()
                    .Instruction()
                    .Modes()
                        .SelectionCount(1)
                        .Mode("Gain 3{credit}.")
                        .Instruction()
                        .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3))
                        .Mode("Gain 3{credit} and swap")
                        .Instruction()
                        .Targets_CorpPicksOneOf(data => data.GameState.Archives.Discard.Concat(data.GameState.HQ.Hand).Where(c => c.IsIce))
                        .Effects(data => new RulesEffect[] {
                                new GainCreditsEffect(PlayerSide.Corporation, 3),
                                new SwapCardLocationsEffect(data.TriggerParameters.SubjectCard, data.GetTarget())
                        })
                ;
            }
        }
    }
}
