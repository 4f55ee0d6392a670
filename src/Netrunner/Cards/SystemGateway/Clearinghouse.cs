/*
 * Advanceable card that, at the start of the Corp's turn, may be trashed to deal meat damage equal
 * to its advancement tokens; for example, 3 tokens deal 3.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    public class Clearinghouse : CardRules
    {
        public override void OnInstantiate()
        {
            // This start-of-turn rez confirmation hook returns true only while the card holds at
            // least one advancement token.
            CustomConfirmNoRezBeforeStartOfTurnFunc = card => card.AdvancementTokens > 0;

            StaticAbility_CanBeAdvanced();

            AddTriggeredAbility( EventTrigger.OnCorpTurnBegin )
                    .Optional()
                    .Instructions_NestedCost_Effect(
                        data => Costs.TRASH,
                        data => new DamageEffect( data.SourceCard.AdvancementTokens, DamageType.Meat ) );
        }
    }
}
