/*
 * Defines an ice that gives 1 tag in two cases: when it is bypassed, and when breaking a
 * subroutine leaves all subroutines broken. Both triggers are filtered through
 * TriggerCondition_ThisCard. It also has two subroutines: an optional move of an Archives card to
 * R&D, and returning an installed Runner card to the grip.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Lethe : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.TriggerCondition_ThisCard(AddTriggeredAbility(EventTrigger.OnIceBypassed))
                .Instruction()
                .Effects(data => new TagsEffect(1));

            CardDefinitionUtilities.TriggerCondition_ThisCard(AddTriggeredAbility(EventTrigger.OnSubroutineBroken))
                .TriggerCondition(data => data.GameState.AllSubroutinesBroken())
                .Instruction()
                .Effects(data => new TagsEffect(1));

            // The Corp first picks an option. Only the first option targets a card in the Archives
            // discard and then asks for Top or Bottom. Index 0 means Top, so choosing "Bottom"
            // gives index 1, top becomes false, and the card goes to the bottom of R&D. Decline is
            // an empty instruction.
            CardDefinitionUtilities.Choice_SimpleStrings( CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("You may add 1 card from Archives to the top or bottom of R&D.").Instruction().Options().
                Option("Add 1 card from Archives to the top or bottom of R&D.").Instruction(), data => data.GameState.Archives.Discard), new String[] { "Top", "Bottom" })
                .Effects((data)=>
                {
                    bool top = data.GetSimpleOptionChoice() == 0;
                    return new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.RnD, top);                    
                }).
                Option("Decline").Instruction();




            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Add 1 installed Runner card to the grip.").Instruction(), data => data.GameState.Rig)
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip));
        }

    }
}
