/*
 * When stolen, this card gives one tag. While it is in the Runner's score pile, a click plus
 * removing one tag sends it back into R&D, and R&D is then shuffled. The cost can be paid only
 * while the Runner has tags.
 */
using Netrunner.Engine;
using System.Collections.Generic;

namespace Netrunner.Cards.Liberation
{
    public class OracleThinktank : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnStolen)
                .Instruction().Effects((data) => new TagsEffect(1));

            Ability recur = AddPaidAbility(new Costs {
                Clicks = 1,
                EffectCosts = new List<Costs.EffectCost> {
                    new Costs.EffectCost { CanBePaidFunc = (data) => data.GameState.Tags > 0,
                                           EffectsFunc = (data,cards) => new List<RulesEffect> { new RemoveTagEffect(1) } }
                }
            })
                .ActiveInZone(CardInstanceZoneType.RunnerScorePile);

            // This condition repeats the zone from ActiveInZone. The shuffle follows the move so
            // that the card's place in R&D is not known.
            recur.AbilityCondition((data) => data.SourceCard.Zone == CardInstanceZoneType.RunnerScorePile)
                .Instruction().Effects((data) => new RulesEffect[] {
                    new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.RnD, false),
                    new ShuffleEffect(CardInstanceZoneType.RnD),
                });
        }
    }
}
