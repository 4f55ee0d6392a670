/*
 * Gives the card an optional trigger when another corporation card is installed, allowed only
 * while the turn history holds no corporation install; unless the corporation pays a nested
 * 1-credit cost, the installed card is exposed.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class _419AmoralScammer : CardRules
    {
        public override void OnInstantiate()
        {

            CardDefinitionUtilities.Instruction_NestedCreditCost(AddTriggeredAbility(EventTrigger.OnOtherCorpCardInstalled)
                .Optional()
                .TriggerCondition(data =>
                {
                    return data.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.Info.Side == PlayerSide.Corporation);

                }),
                PlayerSide.Corporation, 1
                ).IfNotPaid().Instruction().Effects(data => new ExposeEffect(data.TriggerParameters.SubjectCard));

        }
    }
}
