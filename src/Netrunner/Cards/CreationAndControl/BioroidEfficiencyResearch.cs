/*
 * Lets this card be hosted only on unrezzed bioroid ice and rezzes that host when played. It also
 * registers a fire-once delayed trigger: after an encounter with the host ends with all its
 * subroutines broken, this card is trashed and the host is derezzed.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Protocol;


namespace Netrunner.Cards.CreationAndControl
{
    public class BioroidEfficiencyResearch : CardRules
    {
	    public override bool CanBeInstalledToHost(CardInstance target)
	    {
		    // All three checks must hold, so a host that is already rezzed is rejected.
		    return target.CardState == CardState.Unrezzed && target.IsBioroid && target.IsIce;
	    }
	
	    public override void OnInstantiate()
	    {
		    RequiresHost = true;
		    AddPlayAbility().Instruction().Effects(data => new RezEffect(data.SourceCard.HostParent)).Instruction().RegisterDelayedTrigger(RulesScope.None, () =>CreateDelayedTrigger(EventTrigger.OnOtherEncounterEnded, TriggerPersistence.FireOnce)
                                                    .TriggerCondition(data => data.TriggerParameters.SubjectCard == data.SourceCard.HostParent && data.GameState.AllSubroutinesBroken())
                                                    .Instruction().Effects(data =>  new RulesEffect[] { new TrashEffect(data.SourceCard), new DerezEffect(data.SourceCard.HostParent)}));
	    }
    }
}
