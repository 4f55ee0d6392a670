/*
 * When scored, if the rig holds any resource, the Corporation picks one installed resource and it
 * is trashed; the condition skips the ability when the rig has none.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class CharacterAssassination : CardRules
    {
        public override void OnInstantiate()
        {
            //  When scored: Pick 1 installed resource and trash it.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddTriggeredAbility(EventTrigger.OnScore).AbilityCondition((data) => data.GameState.Rig.Any((c) => c.Info.Type == CardType.Resource)).Instruction(), (data) => data.GameState.Rig.Where((c) => c.Info.Type == CardType.Resource))
                .Effects((data) => new TrashEffect(data.GetTarget(), false));
        }
    }
}
