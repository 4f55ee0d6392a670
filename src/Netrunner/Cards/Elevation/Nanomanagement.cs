/*
 * Defines a Corp operation whose play ability gives the Corp 2 extra clicks.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation;

public class Nanomanagement : CardRules
{
    public override void OnInstantiate()
    {
        AddPlayAbility()
            .Instruction()
                .Effects(data => new GainClicksEffect(PlayerSide.Corporation, 2));
    }
}
