/*
 * Can be played only if the turn history has successful HQ, R&D and Archives runs. The Runner
 * picks two installed Corp cards to trash, then the Corporation picks one rig card to trash.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.VantagePoint
{
    public class ChainReaction : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition((data) => 
                data.GameState.TurnHistory.SuccessfulHQRun() && 
                data.GameState.TurnHistory.SuccessfulRnDRun() && 
                data.GameState.TurnHistory.SuccessfulArchivesRun());

            // GroupIndex keeps the two choices apart; the second effect reads GetTarget(1, 0), the
            // first and only pick in group 1. AllowPartialList lets the first group come up short
            // of 2.
            AddPlayAbility().Instruction()
                .Targets((data) => new TargetDefinition
                {
                    GroupIndex = 0,
                    ChoosingPlayer = PlayerSide.Runner,
                    Min = 2,
                    Max = 2,
                    ValidTargets = data.GameState.GetInstalledCorpCards(),
                    AllowPartialList = true,
                })
                .Effects((data)=> new TrashEffect(data.GetTargetList()))
                .Instruction()
                .Targets((data) => new TargetDefinition
                {
                    GroupIndex = 1,
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 1,
                    Max = 1,
                    ValidTargets = data.GameState.Rig,
                })
                .Effects((data)=> new TrashEffect(data.GetTarget(1, 0)));
        }
    }
}
