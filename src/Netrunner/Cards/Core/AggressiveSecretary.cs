/*
 * Makes the card advanceable. When it is accessed with tokens, an optional nested 2-credit cost
 * lets the Corporation choose installed programs and trash them.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AggressiveSecretary : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();

            CardDefinitionUtilities.Instruction_NestedCreditCost(AddTriggeredAbility(EventTrigger.OnAccessed)
                .Optional()
                .TriggerCondition(data => data.SourceCard.AdvancementTokens > 0),
                2)
            .IfPaid()
                .Instruction()
                .Targets(data =>
                    new TargetDefinition()
                    {
                        ChoosingPlayer = PlayerSide.Corporation,
                        Min = 1,
                        Max = data.SourceCard.AdvancementTokens,
                        ValidTargets = data.GameState.InstalledPrograms()
                    }
                )
                .Effects(data => new TrashEffect(data.GetTargetList(), true));
        }
    }
}
