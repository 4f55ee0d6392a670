using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Liberation
{
    public class Hermes : CardRules
    {
        /// <summary>
        /// Triggers on other cards being stolen or scored. The Runner picks one unrezzed installed
        /// Corp card, which goes to HQ with moveToFront false.
        /// </summary>
        public override void OnInstantiate()
        {
            // +1 memory
            AddStaticAbility(card => new MemoryModifierState(1));

            // Whenever the Corp scores or steals an agenda, move an installed unrezzed corp card to their HQ
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(
                    AddTriggeredAbility(new []{EventTrigger.OnOtherStolen, EventTrigger.OnOtherScored})
                        .Instruction(),
                    data => data.GameState.GetInstalledCorpCards().Where( c => c.CardState == CardState.Unrezzed))
                .Effects(data => 
                    new MoveCardsEffect(data.GetTarget(),
                        CardInstanceZoneType.HQ,
                        false
                        ));
        }
    }
}
