/*
 * Optional on-score ability whose nested cost is forfeiting this agenda. The effects add one tag
 * and one bad publicity.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class PostedBounty : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instructions_NestedCost_Effects(AddTriggeredAbility(EventTrigger.OnScore).Optional(), _ =>
            {
                return new Costs {EffectCosts = new List<Costs.EffectCost>
                {
                    new Costs.EffectCost
                    {
                        // The cost ignores the cards passed in and always forfeits the source
                        // card, so nothing has to be selected.
                        EffectsFunc = (context, cards) => { return new List<RulesEffect> {MoveCardsEffect.CreateForfeitAgenda(context.SourceCard)}; },
                    }
                }};
            }, _ => { return new RulesEffect[] {new TagsEffect(1), new BadPublicityEffect(1)}; });
        }
    }
}
