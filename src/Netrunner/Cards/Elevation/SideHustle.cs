/*
 * Gains 1 hosted credit on install and at each run start, and once it holds 6 it pays them all to
 * the Runner, trashes itself and draws 1.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        /// <summary>Side Hustle (Elevation 038)</summary>
        public class SideHustle : CardRules
        {
            public override void OnInstantiate()
            {
                // The install credit counts toward the 6.
                AddTriggeredAbility(EventTrigger.OnInstall)
                    .Instruction().Effects(data => new PlaceCreditsOnCardEffect(1, data.SourceCard));

                // Example: 1 credit on install plus 5 runs reaches 6.
                AddTriggeredAbility(EventTrigger.OnRunBegin)
                    .Instruction().Effects(data => new PlaceCreditsOnCardEffect(1, data.SourceCard));

                // A static trigger checks the hosted credit count continuously rather than on an
                // event, so it also fires if credits reach 6 by other means. The amount taken is
                // read at resolution, so any excess over 6 goes to the Runner too.
                AddStaticTrigger()
                    .TriggerCondition(data => data.SourceCard.Credits >= 6)
                    .Instruction()
                    .Effects(data => new RulesEffect[] {
                        new TakeCreditsFromCardEffect(PlayerSide.Runner, data.SourceCard.Credits, data.SourceCard),
                        new TrashEffect(data.SourceCard),
                        new DrawCardsEffect(PlayerSide.Runner, 1)
                    });
            }
        }
    }
}
