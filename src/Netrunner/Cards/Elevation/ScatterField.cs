/*
 * Defines ice with a subroutine that may install a card from HQ and an End the run subroutine.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Linq;

namespace Netrunner.Cards.Elevation
{
    public class ScatterField : CardRules
    {
        public override void OnInstantiate()
        {
            // Strength gets +4 while this is the only ice on its server. A second ice on the
            // server drops the bonus to 0.
            StaticAbility_ModifyOwnStrength(pData => pData.CardSource.Server.Ice.Count == 1 ? 4 : 0);

            AddSubroutineAbility("You may install 1 card from HQ.")
                .Instruction()
                    .ResolutionTimeActions(InstallFromHqRTA);
            Subroutine_EndTheRun();
        }

        /// <summary>
        /// Offers every HQ card as an InstallCorp action, with PassPriority last so installing
        /// stays optional.
        /// </summary>
        private AvailableAction[] InstallFromHqRTA(AbilityInvocationData data)
        {
            return data.GameState.HQ.Hand.Select(ci => new AvailableAction()
            {
                Type = PlayerActionType.InstallCorp,
                Card1 = ci
            }).Append(new AvailableAction() { Type = PlayerActionType.PassPriority })
                .ToArray();
        }
    }
}
