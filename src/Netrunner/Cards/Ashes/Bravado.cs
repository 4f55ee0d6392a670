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
            Instruction_RunServerWithCondition(AddPlayAbility(), server => server.Ice.Count > 0);
            TriggerCondition_RunIsFromThisCard(AddTriggeredAbility(new[]{EventTrigger.OnRunEnded})).Instruction().Effects(
                data => new GainCreditsEffect(PlayerSide.Runner,
                    6 + data.GameState.TurnHistory.CountWhere<IcePassedRecord>(ier =>
                        ier.Timestamp > data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp)));
            
        }
    }
}
