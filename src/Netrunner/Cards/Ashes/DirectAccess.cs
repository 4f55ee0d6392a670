/*
 * Defines an event that makes the identity lose all abilities and runs any server. When that run
 * ends, it can shuffle itself back into the stack.
 */
using System;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;


namespace Netrunner.Cards.Ashes
{
    public class DirectAccess : CardRules
    {

        public override void OnInstantiate()
        {
            // The filter matches only identity cards, so other cards keep their abilities.
            AddStaticAbility(
                card => new LoseAllAbilitiesState(pData => pData.Candidate.Info.Type == CardType.Identity)
            );
            CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility());
            // The move comes before the shuffle so that this card is included in the shuffled
            // stack. Being optional, the Runner can decline both effects.
            CardDefinitionUtilities.TriggerCondition_RunIsFromThisCard(AddTriggeredAbility(new[] {EventTrigger.OnRunEnded})).Optional().Instruction().Effects(
                data => new RulesEffect[]{new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.Stack, false), new ShuffleEffect( CardInstanceZoneType.Stack )}
            );
        }
    }
}
