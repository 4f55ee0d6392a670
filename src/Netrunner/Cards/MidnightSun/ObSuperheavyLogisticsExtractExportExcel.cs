/*
 * Once per turn, an optional trigger fires when the Corp trashes another rezzed card for a reason
 * other than a Corp install. The Corp then searches its deck for one card that is installable, is
 * not an agenda, and costs exactly one less than the trashed card. The found card is revealed,
 * installed ignoring credit costs, and then offered for rezzing, again ignoring credit costs.
 * Every later step reads data.SearchedCards, so an empty search makes each step do nothing.
 */
using Netrunner.Engine;
using System;
using System.Linq;


namespace Netrunner.Cards.MidnightSun;

public class ObSuperheavyLogisticsExtractExportExcel : CardRules
{
    public override void OnInstantiate()
    {
        CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
            CardDefinitionUtilities.OncePerTurn(AddTriggeredAbility(EventTrigger.OnOtherTrashed))
            .Optional()
            .TriggerCondition(
                data =>
                    data.TriggerParameters.IsTrashBySide(PlayerSide.Corporation) &&
                    data.TriggerParameters.TrashReason != TrashReason.CorpInstall
            ).TriggerCondition(
                data =>
                    data.TriggerParameters.OriginalCard?.IsRezzed ?? false
            ),
            (data, card) =>
                card.CorpInstallable && card.Info.Type != CardType.Agenda && card.Info.Cost == (data.TriggerParameters.OriginalCard.Info.Cost - 1)
        )
        .Instruction().Effects(
            data =>
                data.SearchedCards.Any() ? new RevealEffect(PlayerSide.Corporation, data.SearchedCards.Single()) : null
        )
        .Instruction().ResolutionTimeActions(InstallSearchedCardRTA)
        .SupressCheckpoint()
        .Instruction().ResolutionTimeActions(
            PlayerSide.Corporation,
            data =>
            {
                // With no found card, no rez action is offered.
                if (!data.SearchedCards.Any())
                {
                    return new AvailableAction[0];
                }
                return new AvailableAction[]
                {
                    new()
                    {
                        Type = PlayerActionType.Rez,
                        Card1 = data.SearchedCards.Single(),
                        IgnoreCreditCosts = true
                    }
                };
            });
    }

    private AvailableAction[] InstallSearchedCardRTA(AbilityInvocationData data)
    {
        // SingleOrDefault gives null on an empty search, which leaves no install action. More than
        // one searched card would throw.
        var card = data.SearchedCards.SingleOrDefault();
        if (card != null)
        {
            return new AvailableAction[]
            {
                new()
                {
                    Type = PlayerActionType.InstallCorp,
                    Card1 = card,
                    IgnoreCreditCosts = true
                }
            };
        }        
        return new AvailableAction[0];
    }
}
