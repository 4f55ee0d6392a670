/*
 * Defines an advanceable card whose optional turn-start ability needs the card to be trashed as
 * its cost. If paid, the Corporation gains 3 credits and the Runner loses 2 credits per
 * advancement token.
 */
using UnityEngine.Networking;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Asa_Group
{
    public class Idiosyncresis : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            // With 2 tokens the Corporation gains 6 and the Runner loses 4. With no tokens both
            // amounts are 0.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .Optional()
                    .Instruction_NestedCost(
                        data => Costs.TRASH )
                    .IfPaid()
                .Instruction()
                .Effects( data => new RulesEffect[]
                    { new GainCreditsEffect( PlayerSide.Corporation, data.SourceCard.AdvancementTokens * 3 ),
                        new LoseCreditsEffect( PlayerSide.Runner, data.SourceCard.AdvancementTokens * 2 ) } );
        }
    }
}
