/*
 * Makes a card that can be installed only after a successful central run this turn. While the
 * Runner is tagged, it offers a one-click ability that makes the Corp trash the top card of R&D.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class DataLeakReversal : CardRules
    {
        public override void OnInstantiate()
        {
            AddInstallCondition(
                data => data.GameState.TurnHistory
                    .SuccessfulCentralRun()
            );

            // Built apart from the card's own ability list; the static grant below is what
            // attaches it. An empty R&D gives a null effect, so First() is never called on an
            // empty deck.
            Ability forceTrashAbility = CreateIndependentPaidAbility(Costs.ONE_CLICK)
                .Description(
                    "The Corp trashes the top card of R&D."
                )
                .Instruction()
                .Effects(
                    data => data.GameState.RnD.Deck.Any()
                        ? new TrashEffect(
                            data.GameState.RnD.Deck.First(),
                            PlayerSide.Corporation
                        )
                        : null
                );

            // The grant applies only to this card itself, and only while the Runner is tagged.
            AddStaticAbility(
                card => new GrantAbilityRulesState(
                    forceTrashAbility,
                    card,
                    pd => pd.Target == pd.Candidate &&
                          pd.GameState.IsRunnerTagged()
                )
            );
        }
    }
}
