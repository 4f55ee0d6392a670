/*
 * Defines an event that runs Archives. Once that run ends, the Runner may trash a rezzed,
 * installed Corporation card whose title matches a card accessed during the run.
 */
using System;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace  Netrunner.Cards.BOMS
{
    public class CharmOffensive : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunArchives( AddPlayAbility() )
            .LinkedTriggeredAbility( EventTrigger.OnRunEnded )
                .Optional()
                .Instruction()
                .Targets_RunnerPicksOneOf( GetRezzedCopiesOfCardsAccessedFromArchivesThisRun )
                .Effects( data => new TrashEffect( data.GetTarget() ) );
        }

        /// <summary>
        /// Takes the latest RunStartRecord timestamp as a cutoff and gathers the titles of cards
        /// accessed after it into a set. Installed rezzed cards are then matched by title, so any
        /// copy with the same title qualifies, not only the accessed card itself.
        /// </summary>
        private IEnumerable<CardInstance> GetRezzedCopiesOfCardsAccessedFromArchivesThisRun( AbilityInvocationData data )
        {
            ulong lastRunTimestamp = data.GameState.TurnHistory.LastOfTypeOrNull<RunStartRecord>().Timestamp;

            var titlesAccessedFromArchives = data.GameState.TurnHistory
                .Where<CardAccessedRecord>( car => car.Timestamp > lastRunTimestamp )
                .Select( ( ci ) => ci.CardAccessed.Info.Title ).ToHashSet();

            return data.GameState.GetInstalledCorpCards()
                .Where( ci => ci.IsRezzed && titlesAccessedFromArchives.Contains( ci.Info.Title ) );
        }
    }
}
