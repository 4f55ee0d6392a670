/*
 * While the current server is a central server, credits hosted here can pay for spending, with a
 * cap of 2 recurring credits.
 */
using Netrunner.Engine;


namespace Netrunner.Cards.MidnightSun;

public class Cezve : CardRules
{
    public override void OnInstantiate()
    {
        AddStaticAbility(
            card => new HostedCreditsCanPayForExpenditureState_TypeOnly(
                pData => pData.GameState.CurrentServer is CentralServer
            )
        );
    }

    public override int MaxRecurringCredits(CardInstance cardInstance) => 2;
}
