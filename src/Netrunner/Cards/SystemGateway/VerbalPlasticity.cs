/*
 * Registers a replacement effect that turns the Runner's first basic draw action of the turn into
 * a 2-card draw by editing the pending draw effect.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6124
    public class VerbalPlasticity : CardRules
    {
        public override void OnInstantiate()
        {
            AddReplacementEffectAbility(ReplaceDraw);
        }

        private ReplacementEffect.ReplacementResult ReplaceDraw(ReplacementEffect thisEffect, RulesEffect effect, out List<RulesEffect> newEffects)
        {
            newEffects = null;
            var drawEffect = effect as DrawCardsEffect;
            // Any other effect, a Corporation draw, or a draw with no source ability returns
            // NoChange.
            if (drawEffect != null && drawEffect.mPlayer == PlayerSide.Runner && drawEffect.AbilitySource.Ability != null)
            {
                Ability basicDraw = drawEffect.AbilitySource.Data.GameState?.BasicAction_RunnerDraw;
                // A count of exactly 1 means this is the first basic-draw use logged this turn. A
                // second use counts 2 and draws normally.
                if (drawEffect.AbilitySource.Ability == basicDraw && drawEffect.AbilitySource.Data.GameState.TurnHistory.CountWhere<AbilityUsedRecord>(r => r.AbilityUsed == basicDraw) == 1)
                {
                    drawEffect.mDrawAmount = 2;
                    return ReplacementEffect.ReplacementResult.ModifyOriginal;
                }
            }
            return ReplacementEffect.ReplacementResult.NoChange;
        }
    }
}
