/*
 * Defines an ice whose strength falls as the Runner installs icebreakers. It has two subroutines:
 * trash one program that is not a decoder, fracter or killer, then end the run.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Hagen : CardRules
    {
        // This ice has -1[Strength] for each installed icebreaker.
        // [Subroutine] Trash 1 program that is not a decoder, fracter, or killer.
        // [Subroutine] End the run            
        public override void OnInstantiate()
        {
            // With two installed icebreakers, for example, the modifier is -2.
            StaticAbility_ModifyOwnStrength((pData) => -pData.GameState.InstalledIcebreakers().Count);

            // The Corp picks from programs in the rig that pass the subtype filter.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Trash 1 program that is not a decoder, fracter, or killer.")
            .Instruction(), (data) => Enumerable.ToList(data.GameState.Rig.Where((ci) => ci.IsProgram && IsNotDecoderFracterOrKiller(ci))))
                .Effects((data) =>
                {
                    return new TrashEffect(data.GetTarget());
                });

            Subroutine_EndTheRun();
        }

        internal static bool IsNotDecoderFracterOrKiller(CardInstance ci)
        {
            // Uses final subtypes, so subtypes gained or lost through effects decide whether a
            // program can be trashed.
            return !ci.GetFinalSubtypes().Contains(Subtype.Decoder) && !ci.GetFinalSubtypes().Contains(Subtype.Fracter) && !ci.GetFinalSubtypes().Contains(Subtype.Killer);
        }
    }

}
