/*
 * Searches the stack for one program that is not a virus, offers it as a free install, then runs
 * any server. When that run ends, the program goes back to the stack if it is still in the rig.
 * The OnRta step stores the installed card under "installed_program" on the play ability's data.
 * The linked trigger reads it back through the run's ability source.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class BetaBuild : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction_SearchDeckForOneCard((data, card) => card.Info.Type == CardType.Program && (!card.GetFinalSubtypes().Contains(Subtype.Virus)))
                .Instruction()
                .ResolutionTimeActions(BetaBuildRTA)
                .OnRta((data, aa) => data.Store("installed_program", aa?.Card1))
                .Instruction_RunAnyServer()
                .LinkedTriggeredAbility(EventTrigger.OnRunEnded)
                .Instruction()
                .AbilityCondition((data) => GetCardThatWasInstalled(data)?.Zone == CardInstanceZoneType.Rig)
                .Effects((data) => new MoveCardsEffect(GetCardThatWasInstalled(data)!, CardInstanceZoneType.Stack, true));
        }

        static CardInstance? GetCardThatWasInstalled(AbilityInvocationData data)
        {
            // The trigger has its own invocation data, so the card stored by the play ability is
            // reached through the run's AbilitySource rather than through data.
            var installedCard = data.TriggerParameters.SubjectRun.AbilitySource.Data.Retrieve<CardInstance>("installed_program");
            // A newer version means the card has changed zones since it was stored; the assert
            // requires that it left the rig.
            if (installedCard?.NewVersion != null)
            {
                Asserts.True(installedCard.LastZone == CardInstanceZoneType.Rig && installedCard.NewVersion.Zone != CardInstanceZoneType.Rig);
            }
            return installedCard;
        }

        /// <summary>
        /// With no searched card it returns an empty array, so no install is offered and OnRta
        /// stores a null Card1.
        /// </summary>
        AvailableAction[] BetaBuildRTA(AbilityInvocationData data)
        {
            var card = data.SearchedCards.SingleOrDefault();
            if (card != null)
            {
                return new AvailableAction[] 
                { 
                    new AvailableAction 
                    { 
                        Type = PlayerActionType.InstallRunner, 
                        Card1 = card,
                        IgnoreAllCosts = true,
                    } 
                };
            }
            else
            {
                return new AvailableAction[0];
            }
        }	
    }
}
