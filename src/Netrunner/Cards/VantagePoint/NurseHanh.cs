/*
 * Makes the Runner draw 2 cards when cards are turned face up and at least two of them are in
 * Archives. With one or none in Archives, the trigger does not fire.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class NurseHanh : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(new[] { EventTrigger.OnCardsTurnedFaceUp })
                    .TriggerCondition(data =>
                        data.TriggerParameters.SubjectCardList.Count(c => c.Zone == CardInstanceZoneType.Archives) >= 2)
                    .Instruction().Effects(data => new DrawCardsEffect(PlayerSide.Runner, 2));
        }
    }
}
