/*
 * When the Runner passes a rezzed bioroid ice, offers rez actions for unrezzed bioroid ice at a
 * reduced credit cost.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemUpdate2021
{
    public class HaasBioroidArchitectsofTomorrow : CardRules
    {
        public override void OnInstantiate()
        {
            // The trigger fires only if the turn history holds no pass record for a bioroid ice
            // that was rezzed.
            AddTriggeredAbility( EventTrigger.OnIcePassed )
                .TriggerCondition( data => data.TriggerParameters.SubjectCard.IsBioroid &&
                                                    data.TriggerParameters.SubjectCard.IsRezzed &&
                                                    data.GameState.TurnHistory.Where<IcePassedRecord>( ipr => ipr.Ice.IsBioroid && ipr.WasRezzed ).Count == 0 )
                .Instruction()
                .ResolutionTimeActions( HBArchitectsofTomorrowRTA );
        }

        private AvailableAction[] HBArchitectsofTomorrowRTA( AbilityInvocationData data )
        {
            // Each unrezzed bioroid ice becomes a rez action with 4 taken off its credit cost. A
            // pass-priority action is always appended, so declining is possible even when no
            // bioroid ice qualifies.
            var result =  data.GameState.GetUnrezzedIce().Where( i => i.IsBioroid )
                .Select( ci => new AvailableAction
                {
                    Type = PlayerActionType.Rez,
                    Card1 = ci,
                    CreditCostModifier = -4
                } ).Append( new AvailableAction
            {
                Type = PlayerActionType.PassPriority
            } );

            return result.ToArray();
        }
    }
}
