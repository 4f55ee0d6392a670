/*
 * Three interrupt abilities share one relevance check: the pending effects contain an ExposeEffect
 * with at least one target. The first is optional while the card is installed and offers the
 * Corporation the rez action on this card. The other two prevent the expose, one for 1 credit and
 * one by trashing the card.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ZaibatsuLoyalty : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredInterruptAbility()
                .Optional()
                .ActiveInZone(CardInstanceZoneType.CorpInstalled)
                .RelevanceCondition((data, effects) => effects.Any(e => e is ExposeEffect ee && ee.mTargets.Any()))
                .Instruction()
                .ResolutionTimeActions(PlayerSide.Corporation,
                                       data => new AvailableAction[]
                                       {
                                           new AvailableAction() {Type = PlayerActionType.Rez, Card1 = data.SourceCard}
                                       }
                                      );

            // Paid with 1 credit.
            AddPaidInterruptAbility(Costs.FromCredits(1))
                .RelevanceCondition((data, effects) => effects.Any(e => e is ExposeEffect ee && ee.mTargets.Any()))
                .Instruction()
                .Effects(_ => new PreventRandomExposeEffect());

            // Paid by trashing this card instead of spending credits.
            AddPaidInterruptAbility(Costs.TRASH)
                .RelevanceCondition((data, effects) => effects.Any(e => e is ExposeEffect ee && ee.mTargets.Any()))
                .Instruction()
                .Effects(_ => new PreventRandomExposeEffect());
        }
    }
}
