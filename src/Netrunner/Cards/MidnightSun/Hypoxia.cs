/*
 * Playable only while the Runner is tagged. It deals 1 core damage and takes one click off the
 * Runner's allotment for next turn. Then it removes itself from the game instead of being
 * discarded.
 */
using Netrunner.Engine;


namespace Netrunner.Cards.MidnightSun;

public class Hypoxia : CardRules
{
    public override void OnInstantiate()
    {
        AddPlayCondition(data => data.GameState.IsRunnerTagged());
        CardDefinitionUtilities.Instruction_Damage(AddPlayAbility(), 1, DamageType.Core)
            .Instruction().Effects(
                data => new ModifyClicksAllottedNextTurnEffect(PlayerSide.Runner, -1)
            ).Instruction().Effects(
                data => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard)
            );
    }
}
