/*
 * Ice with an end-the-run subroutine and a paid ability that costs 1 credit and moves this card
 * itself back to HQ.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class HimitsuBako : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.FromCredits(1)).Description("Return Himitsu-Bako to HQ.").Instruction()
                .Effects(data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.HQ, false));

            Subroutine_EndTheRun();
        }
    }
}
