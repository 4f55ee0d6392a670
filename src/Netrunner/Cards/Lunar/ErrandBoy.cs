/*
 * Adds three separate, identical subroutines by calling the local Fetch helper three times. Each
 * one asks the Corporation to pick one of two options, then gains 1 credit or draws 1 card
 * depending on the chosen index.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class ErrandBoy : CardRules
    {
        public override void OnInstantiate()
        {
            void Fetch()
            {
                // Minimum and Maximum of 1 require exactly one pick, which reading
                // ChosenIndices[0] relies on; index 0 maps to the credit gain and any other index
                // maps to the draw.
                AddSubroutineAbility("The Corp gains 1{credit} or draws 1 card.")
                    .Instruction()
                    .Choice("ErrandBoyChoice", data => new SelectSimpleOptionRequest
                    {
                        DecidingPlayer = PlayerSide.Corporation,
                        Minimum = 1,
                        Maximum = 1,
                        Options = new List<string>
                        {
                           "Gain 1{credit}",
                           "Draw 1 card" 
                        },
                        EnabledOptions = new List<bool>
                        {
                            true,
                            true
                        }
                    })
                    .Effects(data => (data.DecisionResponses["ErrandBoyChoice"] as SelectSimpleOptionResponse).ChosenIndices[0] == 0 ? 
                            new RulesEffect[]{new GainCreditsEffect(PlayerSide.Corporation, 1)} : new RulesEffect[] { new DrawCardsEffect(PlayerSide.Corporation, 1)});
            }
    
            // Each call registers its own subroutine, so changing the number of calls changes the
            // subroutine count.
            Fetch();
            Fetch();
            Fetch();
        }
    }
}
