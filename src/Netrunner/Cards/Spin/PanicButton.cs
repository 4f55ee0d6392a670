/*
 * Defines a Corp card installable only in HQ. Its paid ability costs 1 credit per use and draws
 * the Corp 1 card while the current server is HQ.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.Spin
    {
        public class PanicButton : CardRules
        {
            public override bool CanInstall(Server target)
            {
                return target is HQ;
            }

            public override void OnInstantiate()
            {
                AddPaidAbility(Costs.FromCredits(1))
                   .Description("Draw 1 card. Use this ability only during a run on HQ.")
                   .AbilityCondition((data) => data.GameState.CurrentServer is HQ)
                   .Instruction()
                   .Effects((_) => new DrawCardsEffect(PlayerSide.Corporation, 1));
            }
        }
    }
}
