/*
 * Illicit ice with bad publicity and three traces of strength 1, 2 and 3. Success deals that many
 * net damage, and the third trace also ends the run by returning both effects in an array.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Shinobi : CardRules
    {
        public override void OnInstantiate()
        {
            IllicitICE_BadPublicity();
            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(1) – If successful, do 1 net damage."), 1, data => new DamageEffect(1, DamageType.Net));
            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(2) – If successful, do 2 net damage."), 2, data => new DamageEffect(2, DamageType.Net));
            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(3) - If successful, do 3 net damage and end the run."), 3, data => new RulesEffect[] { new DamageEffect(3, DamageType.Net), new EndTheRunEffect() });
        }
    }
}
