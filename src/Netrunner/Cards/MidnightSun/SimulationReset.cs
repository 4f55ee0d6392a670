/*
 * The Corp trashes 1 to 5 cards from HQ and moves the same number of Archives cards into R&D, then
 * shuffles R&D. It draws that many cards and finally removes this card from the game. The count is
 * never stored: CountTrashedCards recomputes it from the TrashRecord entries in the resolution
 * history, and that is what ties each later step to the first.
 */
using Netrunner.Engine;
using System.Linq;


namespace Netrunner.Cards.MidnightSun;

public class SimulationReset : CardRules
{
    public override void OnInstantiate()
    {
        AddPlayAbility()
            .Instruction().Targets(
                data => new TargetDefinition
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 1,
                    Max = 5,
                    ValidTargets = data.GameState.HQ.Hand.ToList()
                }
            ).Effects(
                data => new TrashEffect(data.GetTargetList(0,0))
            )
            .Instruction().Targets(
                data => new TargetDefinition
                {
                    GroupIndex = 1,
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = CountTrashedCards(data),
                    Max = CountTrashedCards(data),
                    ValidTargets = data.GameState.Archives.Discard
                }
            ).Effects(
                data => new RulesEffect[]
                {
                    new MoveCardsEffect(data.GetTargetList(1, 0), CardInstanceZoneType.RnD, false),
                    new ShuffleEffect(CardInstanceZoneType.RnD)
                }
            )
            .Instruction().Effects(
                data => new DrawCardsEffect(PlayerSide.Corporation, CountTrashedCards(data))
            )
            .Instruction().Effects(
                data => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard)
            );
    }

    /// <summary>
    /// Counts every TrashRecord in this ability's resolution history.
    /// </summary>
    internal static int CountTrashedCards(AbilityInvocationData data) => data.ResolutionHistory.CountWhere<TrashRecord>();
}
