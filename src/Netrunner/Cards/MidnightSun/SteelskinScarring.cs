/*
 * Defines one card's rules: playing it draws 3 cards. If it is trashed from the Grip or the Stack,
 * the Runner may draw 2.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class SteelskinScarring : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_DrawCards(AddPlayAbility(), PlayerSide.Runner, 3);

            // AlwaysActive lets the trigger work while the card is not installed. The condition
            // checks the zone the card was trashed from, using OriginalCard.
            CardDefinitionUtilities.Instruction_DrawCards(
                AddTriggeredAbility(EventTrigger.OnTrashed).AlwaysActive()
                .TriggerCondition(data=>data.TriggerParameters.OriginalCard.Zone == CardInstanceZoneType.Grip || data.TriggerParameters.OriginalCard.Zone == CardInstanceZoneType.Stack)
                .Optional(), PlayerSide.Runner, 2);
        }
    }
}
