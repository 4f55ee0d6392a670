/*
 * Defines an event that runs a server protected by ice and, when that run ends, pays out credits
 * based on how many ice were passed.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Bravado : CardRules
    {
        public override void OnInstantiate()
        {
            // Only servers with at least one piece of ice can be chosen.
            CardDefinitionUtilities.Instruction_RunServerWithCondition(AddPlayAbility(), server => server.Ice.Count > 0);
            // Only IcePassedRecords stamped after the most recent RunStartRecord are counted, so
            // passing 3 ice gives 6 + 3 = 9 credits.
            CardDefinitionUtilities.TriggerCondition_RunIsFromThisCard(AddTriggeredAbility(new[]{EventTrigger.OnRunEnded})).Instruction().Effects(
                data => new GainCreditsEffect(PlayerSide.Runner,
                    6 + data.GameState.TurnHistory.CountWhere<IcePassedRecord>(ier =>
                        ier.Timestamp > data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp)));
            
        }
    }
}
