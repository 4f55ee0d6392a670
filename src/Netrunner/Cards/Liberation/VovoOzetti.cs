/*
 * Rule sets for several Corporation cards, each configured in OnInstantiate through a fluent
 * builder chain. The pieces are static cost or strength modifiers tied to the card's own server,
 * triggered abilities that let the Corporation relocate the card to another server, and paid or
 * access-time abilities. VovoOzetti, TheHoloMan and IsaacLiberdade repeat the same relocation
 * choice. Tucana's second instruction reads the installed ice and the leftover discount that its
 * first instruction stored with data.Store, so it depends on that earlier step running first.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Liberation
{
    public class VovoOzetti : CardRules
    {
        public override void OnInstantiate()
        {
            // Only ice in the same server as this card get 2 cheaper; every other card is modified
            // by 0.
            AddStaticAbility(card => new ModifyCardCostState(pData => pData.CardToModify.IsIce && pData.CardToModify.Server == pData.CardSource.Server ? -2 : 0));
            // The second modifier covers cards in this server's root, and the Threat helper wraps
            // it with 4.
            CardDefinitionUtilities.Threat(AddStaticAbility(card => new ModifyCardCostState(pData => pData.CardSource.Server.Root.Contains(pData.CardToModify) ? -2 : 0)), 4);
            // OptionIds and EnabledOptions come from the same filtered server sequence, so they
            // stay index-aligned, and every server except the current one is enabled.
            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd).Optional().Instruction()
                .Choice(data => new SelectServerRequest 
                { 
                    DecidingPlayer = PlayerSide.Corporation,
                    OptionIds = data.GameState.Servers.Where(s => s != data.SourceCard.Server).Select(s => s.InstanceID).ToList(),
                    EnabledOptions = data.GameState.Servers.Where(s => s != data.SourceCard.Server).Select(s => true).ToList()
                } )
                .Effects(data => new MoveCardsEffect(data.SourceCard, data.GetChosenServer()));
        }
    }

    public class AngeliqueGarzaCorrea : CardRules
    {
        public override void OnInstantiate()
        {
            // Costs a click, a credit and trashing this card, is usable only while it sits in HQ,
            // and goes through the Threat helper with 3.
            CardDefinitionUtilities.Threat(AddPaidAbility(new Costs { Clicks = 1, Credits = 1, TrashThis = true }).ActiveInZone(CardInstanceZoneType.HQ), 3).Instruction()
                .Effects(data => new DamageEffect(1, DamageType.Meat));

            // Fires only when this card is accessed while rezzed; the 2 meat damage happens only
            // if the nested 2-credit cost is paid.
            CardDefinitionUtilities.Instruction_NestedCreditCost(AddTriggeredAbility(EventTrigger.OnAccessed).TriggerCondition(data => data.SourceCard.IsRezzed).Optional(), 2).IfPaid().Instruction()
                .Effects(data => new DamageEffect(2, DamageType.Meat));
        }
    }

    public class Tucana : CardRules
    {
        public override bool CanInstall(Server target)
        {
            // Non-remote servers such as central servers are refused.
            return target is RemoteServer;
        }

        public override void OnInstantiate()
        {
            // Fires only when the scored or stolen card's last server matches this card's server;
            // the search keeps only ICE.
            CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
                AddTriggeredAbility(EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen).Persistent()
                .TriggerCondition(data => data.TriggerParameters.OriginalCard.LastServer == data.SourceCard.Server).Optional(),
                 (data, card) => card.Info.Type == CardType.ICE
                ).Instruction()
                .ResolutionTimeActions(TucanaInstallRTA)
                .OnRta((data, actionTaken) => {
                    // A null install action stores null here, which makes the next instruction's
                    // condition false and skips the rez offer.
                    data.Store("installed_ice", actionTaken?.Card1);
                    int discountTotal = 0;
                    if ( actionTaken != null )
                    {
                        // The install discount already used is subtracted from the shared total,
                        // and the rest is kept for the rez. Total 3 with 1 spent on install leaves
                        // 2; 5 spent clamps to 0; a negative amount counts as 0.
                        int otherDiscounts = System.Math.Max(0,actionTaken.InstallDiscountAmount);
                        discountTotal = System.Math.Max(0,actionTaken.InstallRezTotalDiscount - otherDiscounts);
                    }
                    data.Store("tucana_rez_discount",discountTotal);
            }).SupressCheckpoint()
                .Instruction().InstructionCondition(data => data.Retrieve<CardInstance>("installed_ice") != null)
                .ResolutionTimeActions(data => {
                    // The ice is read back by the same key that the previous instruction stored it
                    // under.
                    var ice = data.Retrieve<CardInstance>("installed_ice");
                    var discount = data.Retrieve<int>("tucana_rez_discount");
                    // The rez cost is lowered by the leftover discount, so an install-plus-rez
                    // never gets more than 3 off in total.
                    return new AvailableAction[]{ new AvailableAction()
                    { Type = PlayerActionType.Rez, Card1 = ice, CreditCostModifier = -discount } };
                });
        }

        AvailableAction[] TucanaInstallRTA(AbilityInvocationData data)
        {
            // An empty search result gives no install action at all.
            var card = data.SearchedCards.SingleOrDefault();
            if ( card == null )
            {
                return Array.Empty<AvailableAction>();
            }
            return new[] { new AvailableAction { Type = PlayerActionType.InstallCorp, Card1 = card, InstallRezTotalDiscount = 3 } };
        }
    }

    public class TheHoloMan : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).Optional().Instruction()
                .Choice(data => new SelectServerRequest 
                { 
                    DecidingPlayer = PlayerSide.Corporation,
                    OptionIds = data.GameState.Servers.Where(s => s != data.SourceCard.Server).Select(s => s.InstanceID).ToList(),
                    EnabledOptions = data.GameState.Servers.Where(s => s != data.SourceCard.Server).Select(s => true).ToList()
                } )
                .Effects(data => new MoveCardsEffect(data.SourceCard, data.GetChosenServer()));

            // Targets are the root cards plus the ice of this card's server. If this turn's
            // history holds any move from HQ to installed, 2 counters are placed, otherwise 3.
            CardDefinitionUtilities.OncePerTurn(AddPaidAbility(new Costs { Clicks = 1, Credits = 4 })).Instruction()
                .Targets_CorpPicksOneOf(data => data.SourceCard.Server.Root.Concat(data.SourceCard.Server.Ice).ToList())
                .Effects(data => new MoveCounterEffect(data.GameState.TurnHistory.Any<CardMovedRecord>(r => r.SourceZone == CardInstanceZoneType.HQ && r.DestinationZone == CardInstanceZoneType.CorpInstalled) ? 2 : 3, CounterType.Advancement, null, data.GetTarget()));
        }
    }

    public class IsaacLiberdade : CardRules
    {
        public override void OnInstantiate()
        {
            // Gives +2 strength only to ice in this server that carry at least one advancement
            // token.
            AddStaticAbility(card => new ModifyCardStrengthState(pData => pData.CardToModify.IsIce && pData.CardToModify.Server == pData.CardSource.Server && pData.CardToModify.AdvancementTokens > 0 ? 2 : 0));
            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd).Optional().Instruction()
                .Choice(data => new SelectServerRequest 
                { 
                    DecidingPlayer = PlayerSide.Corporation,
                    OptionIds = data.GameState.Servers.Where(s => s != data.SourceCard.Server).Select(s => s.InstanceID).ToList(),
                    EnabledOptions = data.GameState.Servers.Where(s => s != data.SourceCard.Server).Select(s => true).ToList()
                } )
                .Effects(data => new MoveCardsEffect(data.SourceCard, data.GetChosenServer()));

            // Fires only when this card itself moved. The ability condition and the target list
            // use the same filter, so a choice exists only when some advanceable, unadvanced ice
            // is in the new server. Declining gives a null target and therefore no effects.
            CardDefinitionUtilities.Targets_CorpPicksUpToOneOf(AddTriggeredAbility(EventTrigger.OnInstalledCorpCardMoved).Optional()
                .TriggerCondition(data => data.TriggerParameters.SubjectCard == data.SourceCard)
                .AbilityCondition(data => data.SourceCard.Server.Ice.Any(c => c.GetFinalCanBeAdvanced() && c.AdvancementTokens == 0)).Instruction(),
                data => data.SourceCard.Server.Ice.Where(c => c.GetFinalCanBeAdvanced() && c.AdvancementTokens == 0).ToList()
                ).Effects(data => { var target = data.GetTargetOrNull(); return target == null ? Array.Empty<RulesEffect>() : new RulesEffect[] { new MoveCounterEffect(1, CounterType.Advancement, null, target) }; });
        }
    }
}
