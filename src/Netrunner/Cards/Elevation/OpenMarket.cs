/*
 * Starts with 6 hosted credits and is trashed once they run out. Those credits can pay only for
 * installing Job or Connection cards, and 1 is paid out to the Runner at the start of each Runner
 * turn.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        /// <summary>Open Market (Elevation 031)</summary>
        public class OpenMarket : CardRules
        {
            public override void OnInstantiate()
            {
                // Loads the 6 credits when the card is installed.
                LoadCredits(EventTrigger.OnInstall, 6);
                // Fires the trash once the hosted credits reach 0. Example: with no spending, six
                // turn-start payouts empty the card.
                WhenCreditsEmpty_Trash();

                // A card qualifies when its final subtypes include Job or Connection, so subtypes
                // gained or lost during play count.
                AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Install
                         && pData.CardToPayFor.GetFinalSubtypes().Intersect(new List<Subtype>() { Subtype.Job, Subtype.Connection }).Any()));

                // Resolves automatically in the gain-credits step of turn start, moving 1 hosted
                // credit to the Runner.
                AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
                    .AutoTrigger(AutoTriggerStep.GainCredits)
                    .Instruction()
                    .Effects(data => new TakeCreditsFromCardEffect(PlayerSide.Runner, 1, data.SourceCard));
            }
        }
    }
}
