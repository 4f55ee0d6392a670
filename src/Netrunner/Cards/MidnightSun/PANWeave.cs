/*
 * Defines one card's rules: 1 meat damage on install. On the first successful HQ run of a turn,
 * the Corp loses 1 credit and the Runner gains 1, but the gain happens only if the Corp really
 * lost a credit.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class PANWeave : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnInstall), 1, DamageType.Meat, true);

            // The condition requires that the current server is HQ and that TurnHistory reports no
            // successful HQ run yet.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition((data)=>!data.GameState.TurnHistory.SuccessfulHQRun() && data.GameState.CurrentServer is HQ)
                .Instruction()
                .Effects(data=>new LoseCreditsEffect(PlayerSide.Corporation, 1))
                .Instruction()
                .InstructionCondition(data=>data.ResolutionHistory.Any<LoseCreditsRecord>(r=>r.Player == PlayerSide.Corporation && r.AmountLost > 0))
                .Effects(data=>new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
