/*
 * Defines four Runner cards, each set up in OnInstantiate. Methuselah and Rotary each add 1
 * memory. Methuselah and Touchstone place credits on themselves, and those hosted credits can pay
 * only while RunState is not None. Rotary trades a tag for extra access and can be trashed by the
 * Corp while the Runner is tagged. TheTungstenTailor lowers ice strength and pays 1 credit on a
 * qualifying subroutine break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;
using static Costs;

namespace Netrunner.Cards.VantagePoint
{  
    public class Methuselah : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((CardInstance card) => new MemoryModifierState(1));
            // At run start the Runner may pay a trash cost chosen from the hardware in the grip,
            // and 2 credits are placed on this card only if it is paid. With no hardware in the
            // grip, the candidate list is empty.
            CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnRunBegin), Costs.EffectCost.Trash(1, gs => gs.GetGripForRevealOrTrash().FindAll(c => c.Info.Type == CardType.Hardware), "Trash 1 piece of hardware from your grip")).IfPaid().Instruction().Effects(
                                data => new PlaceCreditsOnCardEffect(2, data.SourceCard)
                                );

            AddStaticAbility((CardInstance card) => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.GameState.RunState != RunState.None));
        }
    }

    public class Rotary : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((CardInstance card) => new MemoryModifierState(1));

            // On a breach of HQ or R&D the Runner may take 1 tag as a cost that always counts as
            // payable. If it is paid, a Run-scoped state raises access against HQ or R&D by 1 for
            // the rest of that run.
            CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredAbility(EventTrigger.OnBreach).TriggerCondition(
                                        data => (data.TriggerParameters.SubjectServer is HQ || data.TriggerParameters.SubjectServer is RnD)),
                                        PlayerSide.Runner,
                                        new EffectCost 
                                            { 
                                                CanBePaidFunc = effectCostData => true,
                                                EffectsFunc = (effectCostData, cards) => new List<RulesEffect> { new TagsEffect(1) }
                                            }   ).IfPaid().Instruction().
                                Effects(data => new StateCreationEffect(ModifyAccessAmountState.AgainstHQOrRnD(1), RulesScope.Run));


            // The Corp activates this ability, not the Runner. It costs 1 click and 2 credits, is
            // allowed only while the Runner is tagged, and trashes this card.
            AddPaidAbility(new Costs { Clicks = 1, Credits = 2 } ).Description("Trash this hardware.").
                                    ActivationPlayer(PlayerSide.Corporation).AbilityCondition(data => data.GameState.IsRunnerTagged()).Instruction().
                                    Effects(data => new TrashEffect(data.SourceCard));
        }

    }

    public class Touchstone : CardRules
    {
        public override void OnInstantiate()
        {
            // Fires when an event is played, but only while TurnHistory holds no EventOpRecord for
            // an event. When it fires, it adds 1 credit to this card.
            AddTriggeredAbility(EventTrigger.OnOtherPlayed)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == CardType.Event && data.GameState.TurnHistory.None< EventOpRecord>(eor => eor.EventOpCardInfo.Type == CardType.Event))
                .Instruction()
                .Effects(data => new PlaceCreditsOnCardEffect(1, data.SourceCard));

            AddStaticAbility((CardInstance card) => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.GameState.RunState != RunState.None));
        }
    }

    public class TheTungstenTailor : CardRules
    {
        public override void OnInstantiate()
        {
            // Each ICE card gets -1 strength; every other card type gets 0.
            AddStaticAbility((CardInstance card) => new ModifyCardStrengthState(pData => pData.CardToModify.Info.Type == CardType.ICE ? -1: 0 ));

            // Both conditions must hold: the encountered ice's final strength is 0 or below, and
            // TurnHistory has no broken-subroutine record for ice at strength 0 or below.
            AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                .TriggerCondition(data => data.GameState.EncounteredIce.GetFinalStrength() <= 0)
                .TriggerCondition(data => data.GameState.TurnHistory.None<SubroutineBrokenRecord>(sbr => sbr.Ice.GetFinalStrength() <= 0))
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
