/*
 * Defines a card that grants 2 memory. It offers an optional 1-card draw when another card that is
 * a program is installed, but only while the turn history has no program install record.
 */
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Liberation
{
    public class LilyPAD : CardRules
    {
        /// <summary>
        /// The two trigger conditions combine. The subject must be a program, and any program
        /// InstallRecord already in this turn's history blocks the draw, so later program installs
        /// in that turn give nothing.
        /// </summary>
        public override void OnInstantiate()
        {
            // +2 memory.
            AddStaticAbility(card => new MemoryModifierState(2));
            
            // OPTIONAL When you install a program (if there are no other programs installed this turn): Draw 1 card.
            CardDefinitionUtilities.Instruction_DrawCards(AddTriggeredAbility(new []{EventTrigger.OnOtherInstalled})
                                        .Optional()
                                        .TriggerCondition(data => data.TriggerParameters.SubjectCard.IsProgram)
                                        .TriggerCondition(data => !data.GameState.TurnHistory
                                                                                   .Any<InstallRecord>(r => r.InstalledCard.IsProgram)),
                        PlayerSide.Runner,
                        1);
        }
    }
}
