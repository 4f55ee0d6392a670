/*
 * Defines an ice that only its own card may rez, and only while the current run is on its server
 * and the timing window allows non-ice rezzes. It gains 1 strength through a matching-server
 * check, and its one subroutine takes 1 credit from the Runner.
 */
using Netrunner.Engine;


namespace Netrunner.Cards.Ashes
{
    public class Rime : CardRules
    {

        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive((card) => new AllowRezState(AllowRez));

            // The strength modifier returns 1 when the card being modified shares Rime's server,
            // and 0 otherwise.
            AddStaticAbility((card) => new ModifyCardStrengthState((pData) => { return pData.CardSource.Server == pData.CardToModify.Server ? 1 : 0; }));

            AddSubroutineAbility("The Runner loses 1{credit}.").Instruction().Effects(data => new LoseCreditsEffect(PlayerSide.Runner, 1));
        }

        /// <summary>
        /// Holds only if Rime is the card being rezzed, the run is on Rime's own server, and the
        /// timing engine allows a non-ice rez now.
        /// </summary>
        private bool AllowRez(AllowRezState.PredicateData pData)
        {
            return pData.CardSource == pData.CardToRez && pData.GameState.CurrentServer == pData.CardSource.Server &&
                   pData.TimingEngine.CurrentWindowAllowsNonIceRez();
        }

    }

}
