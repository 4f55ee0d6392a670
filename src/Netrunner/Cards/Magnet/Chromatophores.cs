/*
 * Defines a card that requires a host and can be hosted only on ice. A static ability gives
 * sentry, code gate and barrier subtypes to the card it is hosted on.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Magnet;

public class Chromatophores : CardRules
{
    public override bool CanBeInstalledToHost(CardInstance target)
    {
        return target.Info.Type == CardType.ICE;
    }

    public override void OnInstantiate()
    {
        RequiresHost = true;
        AddStaticAbility(card => new ModifyCardSubtypeState(
            pData =>
            {
                // The subtype state is checked against each candidate card, so any card other than
                // this card's host gets an empty list and no added subtypes.
                if (pData.CardSource.HostParent != pData.CardToModify)
                {
                    return new List<Subtype>();
                }

                return new List<Subtype> {Subtype.Sentry, Subtype.CodeGate, Subtype.Barrier};
            }, card));
    }
}
