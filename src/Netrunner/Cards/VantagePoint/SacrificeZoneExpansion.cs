/*
 * Forces this card to be installed faceup. It gives the Corporation 3 credits when it is advanced
 * while no advance record for it exists yet this turn. Once per turn, after a successful run on a
 * different server, it may spend one of its advancement tokens to deal 1 meat damage.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint {
  public class SacrificeZoneExpansion : CardRules
  {
    public override void OnInstantiate() {
      AddStaticAbility_AlwaysActive(card => new MustInstallFaceupState(card));
      AddTriggeredAbility(EventTrigger.OnAdvancingCard)
          .ActiveInZone(CardInstanceZoneType.CorpInstalled)
          .TriggerCondition_ThisCard()
          .TriggerCondition(data => data.GameState.TurnHistory.None<AdvanceRecord>(r => r.AdvancedCard == data.SourceCard))
          .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3));

      // The AbilityCondition makes the ability unavailable at zero tokens, and the token is paid
      // as a nested cost before the damage effect resolves.
      AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
          .ActiveInZone(CardInstanceZoneType.CorpInstalled)
          .TriggerCondition(data => data.GameState.CurrentServer != data.SourceCard.Server)
          .AbilityCondition(data => data.SourceCard.AdvancementTokens > 0)
          .Optional()
          .OncePerTurn()
          .Instructions_NestedCost_Effect(data => new Costs() {
               AdvancementTokens = 1
           }, data => new DamageEffect(1, DamageType.Meat));
    }
  }
}
