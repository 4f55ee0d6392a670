/*
 * Defines an event that puts 4 credits on itself, runs HQ or R&D, and after a successful run lets
 * the Runner optionally run a remote.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.VantagePoint
{
    public class Aircheck : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Effects((data) => new PlaceCreditsOnCardEffect(4, data.SourceCard)).Instruction_RunHQorRnD().LinkedTriggeredAbility(
                EventTrigger.OnRunEnded).TriggerCondition((data) => data.TriggerParameters.SubjectRun.SuccessState == RunSuccessState.Successful).Optional().Instruction_RunaRemote();
            // The predicate always returns true, so hosted credits can pay for every expense type
            // while the Runner's credit pool is blocked.
            AddStaticAbility((card) => new HostedCreditsCanPayForExpenditureState_TypeOnly((data)=>true));
            AddStaticAbility((card) => new BlockCreditPoolState(PlayerSide.Runner));
        }
    }
}
