/*
 * Sets the program's strength bonus equal to its power counters and gives it the standard code
 * gate ability with arguments 1 and 1. Paying 2 credits adds one power counter, raising strength
 * by 1.
 */
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class StudyGuide : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_ModifyOwnStrength(pData => pData.CardSource.PowerCounters);

            StandardIcebreakingAbility(1, 1, Subtype.CodeGate);

            AddPaidAbility(Costs.FromCredits(2)).Description("Add 1 power counter to this program.")
                .Instruction()
                .Effects(data => new PlacePowerCounterEffect(1));
        }
    }
}
