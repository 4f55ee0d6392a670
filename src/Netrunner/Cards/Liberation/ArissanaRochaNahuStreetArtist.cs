/*
 * Gives the Runner a free ability usable once per turn during a run: install a program from the
 * grip, then trash it when the run ends unless it is a Trojan. The delayed trigger is registered
 * before the install choice is offered. Later it reads the install back from its own creation
 * data's resolution history.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class ArissanaRochaNahuStreetArtist : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.NONE)
                .OncePerTurn()
                .OnlyDuringRun()
                .Instruction()
                .RegisterDelayedTrigger(
                    RulesScope.Run,
                    () => {
                        // FireOnce makes this trigger resolve a single time, at the end of the run
                        // it was created in.
                        return CreateDelayedTrigger(EventTrigger.OnRunEnded, TriggerPersistence.FireOnce)
                            .Instruction()
                            .Effects(TrashInstalledCardIfNotTrojan);
                    })
                .Instruction()
                .ResolutionTimeActions(ArissanaRTA);

            AvailableAction[] ArissanaRTA(AbilityInvocationData data) =>
                data.GameState
                    .GetGripForPlayOrInstall()
                    .Where(ci => ci.IsProgram)
                    .Select(ci => new AvailableAction {
                        Type = PlayerActionType.InstallRunner,
                        Card1 = ci
                    }).ToArray();
        }

        private RulesEffect TrashInstalledCardIfNotTrojan(AbilityInvocationData data)
        {
            // SingleOrDefault gives null when nothing was installed, for example if no program was
            // picked, and throws if more than one install record exists.
            CardInstance? installedCard = data.SourceAbility.DelayedTriggerCreationData
                .ResolutionHistory
                .OfType<InstallRecord>()
                .SingleOrDefault()
                ?.InstalledCard;

            
            // A null return yields no effect: either nothing was installed or the installed card
            // is a Trojan.
            if (installedCard == null || installedCard.GetFinalSubtypes().Contains(Subtype.Trojan))
            {
                return null;
            }

            return new TrashEffect(installedCard);
        }
    }
}
