/*
 * When this card is accessed while it is installed by the Corp, the Corp may pay 2 credits to make
 * the Runner choose one of two penalties.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun
{
    public class MrHendrik : CardRules
    {
        public override void OnInstantiate()
        {
            // Option 0 is enabled only while the Runner has clicks left, so a Runner with zero
            // clicks must take the 1 core damage. Choosing option 0 loses all clicks counted at
            // resolution; with 3 clicks left, the Runner loses 3.
            AddTriggeredAbility( EventTrigger.OnAccessed ).Optional().TriggerCondition( data => data.SourceCard.Zone == CardInstanceZoneType.CorpInstalled )
                .Instruction_NestedCreditCost( 2 ).IfPaid().Instruction().Choice( "MrHendrikChoice", data => new SelectSimpleOptionRequest
                {
                    DecidingPlayer = PlayerSide.Runner,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string>()
                    {
                        "Lose all clicks",
                        "Take 1 core damage"
                    },
                    EnabledOptions = new List<bool>()
                    {
                        data.GameState.GetRemainingClicks( PlayerSide.Runner ) > 0,
                        true
                    }
                } ).Effects( data => ( ( data.DecisionResponses[ "MrHendrikChoice" ] as SelectSimpleOptionResponse ).ChosenIndices[ 0 ] == 0 ) ? (RulesEffect) new LoseClicksEffect( PlayerSide.Runner, data.GameState.GetRemainingClicks( PlayerSide.Runner ) ) : new DamageEffect( 1, DamageType.Core ) );
        }
    }
}
