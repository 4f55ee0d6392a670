/*
 * Defines a Corp card that installs only in a remote server or with a null target. Its static
 * state forbids runs on the server that holds it, and it trashes itself after any successful run
 * on HQ.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
using System;

namespace Netrunner
{
    namespace Cards.Spin
    {
        public class OfftheGrid : CardRules
        {
            public override bool CanInstall(Server target)
            {
                return target is RemoteServer || target == null;
            }

            public override void OnInstantiate()
            {
                AddStaticAbility((card) => new OfftheGridState());
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnSuccessfulRun }).TriggerCondition((data) => data.GameState.CurrentServer is HQ)
                                                      .Instruction()
                                                      .Effects((data) => new TrashEffect(data.SourceCard));
            }

            public class OfftheGridState : StateEffect
            {
                /// <summary>
                /// A run is allowed unless the target server's installed cards include this state's
                /// owner. That way only the server holding this card is blocked.
                /// </summary>
                public override bool CanRun(Server targetServer)
                {
                    if (!targetServer.GetInstalledCards().Contains(Owner))
                    {
                        return true;
                    }

                    return false;
                }
            }
        }
    }
}
