/*
 * An operation that offers installing an ice from Archives with a combined install-and-rez
 * discount of 10, then offers rezzing that card with the discount the install left over. The steps
 * share state through local keys: the first stores the installed card and leftover discount, and
 * the second reads them and stores the rezzed card. An installed card left unrezzed is revealed. A
 * rezzed card without the Liability subtype gives the Corp 1 bad publicity.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class ReanimationProtocol : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction()
                .ResolutionTimeActions(ReanimationInstallRTA)
                .OnRta((data, actionTaken) =>
                {
                    // Stores null when no install action was taken, which later makes the rez step
                    // offer nothing.
                    data.Store("installed_card", actionTaken?.Card1);

                    int discount = Math.Max(0, actionTaken?.InstallDiscountAmount ?? 0);
                    int totalDiscount = Math.Max(0, actionTaken?.InstallRezTotalDiscount ?? 0);
                    // Leftover rez discount, e.g. a total of 10 with an install discount of 3
                    // gives 7; if the install figure exceeds the total, the result clamps to 0
                    // rather than going negative.
                    int rezDiscount = Math.Max(0, totalDiscount - discount);

                    data.Store("reanimation_rez_discount", rezDiscount);
                })
                .Instruction().Label("rez")
                .ResolutionTimeActions(
                    data =>
                    {
                        // A null card, meaning no install happened, yields an empty action list,
                        // so no rez is offered.
                        var installedCard = data.Retrieve<CardInstance>("installed_card");
                        if (installedCard == null)
                            return Array.Empty<AvailableAction>();

                        int rezDiscount = data.Retrieve<int>("reanimation_rez_discount");
                        return new[]
                        {
                            new AvailableAction
                            {
                                // The leftover discount is applied as a negative credit modifier
                                // on the rez, e.g. 7 leftover lowers the rez cost by 7.
                                Type = PlayerActionType.Rez,
                                Card1 = installedCard,
                                CreditCostModifier = -rezDiscount
                            }
                        };
                    }
                )
                .OnRta((data, actionTaken) =>
                {
                    var rezzed = actionTaken?.Card1;
                    // Keeps the card only if it actually ended up rezzed, so declining the rez
                    // leaves null and skips the bad publicity step.
                    data.Store("rezzed_card", rezzed != null && rezzed.IsRezzed ? rezzed : null);
                })
                 .Instruction()
                 .InstructionCondition(data =>
                 {
                     // The reveal happens only for an installed card that is still unrezzed, i.e.
                     // when the rez was not taken.
                     if (!data.HasLocalDataKey("installed_card"))
                         return false;

                     var card = data.Retrieve<CardInstance>("installed_card");
                     return card != null && !card.IsRezzed;
                 })
                 .Effects(data =>
                 {
                     var ci = data.Retrieve<CardInstance>("installed_card");
                     return new RevealEffect(PlayerSide.Corporation, ci);
                 })
                 .Instruction()
                 .InstructionCondition(data =>
                 {
                     // No bad publicity when nothing was rezzed or when the rezzed card has the
                     // Liability subtype.
                     var card = data.Retrieve<CardInstance>("rezzed_card");
                     return card != null && !card.GetFinalSubtypes().Contains(Subtype.Liability);
                 })
                 .Effects(data => new BadPublicityEffect(1));
        }

        private AvailableAction[] ReanimationInstallRTA(AbilityInvocationData data)
        {
            // Every ice in the Archives discard becomes an install option carrying the same
            // combined discount of 10.
            return data.GameState.Archives.Discard
                .Where(ci => ci.Info.Type == CardType.ICE)
                .Select(ci => new AvailableAction()
                {
                    Type = PlayerActionType.InstallCorp,
                    Card1 = ci,
                    InstallRezTotalDiscount = 10
                })
                .ToArray();
        }
    }
}
