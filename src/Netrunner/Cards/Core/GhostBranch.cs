/*
 * Makes the card advanceable. Accessing it with tokens gives an optional tags effect equal to the
 * token count, so 2 tokens give 2 tags.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class GhostBranch : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();

            AddTriggeredAbility(EventTrigger.OnAccessed)
                .TriggerCondition(data => data.SourceCard.AdvancementTokens > 0)
                .Instruction()
                .Optional()
                .Effects(data => new TagsEffect(data.SourceCard.AdvancementTokens));
        }
    }
}
