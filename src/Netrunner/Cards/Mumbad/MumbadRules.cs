/*
 * Card rules built from CardRules builders. Some abilities hand the player a list of
 * AvailableAction during resolution through ResolutionTimeActions, as AdvancedAssemblyLines and
 * SuratCityGrid do. Others gate an interrupt with a relevance check, as
 * JesminderSareenGirlBehindtheCurtain does. Ravana10 pairs a subroutine choice with an effect that
 * looks up the chosen card and subroutine.
 */
#nullable enable
using Netrunner;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.Mumbad
{
    public class Brahman : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 2);
            StandardPumpAbility(2, 1, RulesScope.Encounter);

            // After another encounter ends, and only if a subroutine was broken during it, the
            // Runner picks one installed program that is not a virus. That program is moved to the
            // Grip.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(
                CardDefinitionUtilities.TriggerCondition_BrokeSubThisEncounter(AddTriggeredAbility(EventTrigger.OnOtherEncounterEnded))
                .Instruction(),
                data => data.GameState.InstalledPrograms().Where(ci => !ci.IsVirus))
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip, false));
        }
    }

    public class AdvancedAssemblyLines : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRez)
                .Instruction()
                .Effects(_ => new GainCreditsEffect(PlayerSide.Corporation, 3));

            // The paid ability costs trashing this card and is usable only when no run is in
            // progress. When it resolves, it offers install actions instead of applying a fixed
            // effect.
            AddPaidAbility(Costs.TRASH)
                .AbilityCondition(data => data.GameState.RunState == RunState.None)
                .Instruction()
                .ResolutionTimeActions(GenerateAdvancedAssemblyLinesRTAs);
        }

        private AvailableAction[] GenerateAdvancedAssemblyLinesRTAs(AbilityInvocationData data)
        {
            // Each non-agenda card in HQ becomes an InstallCorp action. If HQ holds only agendas,
            // the array is empty.
            return data.GameState.HQ.Hand.Where(ci => ci.Info.Type != CardType.Agenda).Select(ci => new AvailableAction { Type = PlayerActionType.InstallCorp, Card1 = ci }).ToArray();
        }
    }

    public class Magnet : CardRules
    {
        public override void OnInstantiate()
        {
            // On rez, the Corp picks a program in the Rig that is hosted on ice, and
            // HostCardEffect moves it onto this card.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddTriggeredAbility(EventTrigger.OnRez).Instruction(), data => data.GameState.Rig.Where(ci => ci.Info.Type == CardType.Program && ci.HostParent != null && ci.HostParent.IsIce)).Effects(data => new HostCardEffect(data.GetTarget(), data.SourceCard, true));

            // Any card whose host parent is this card loses all its abilities, which includes a
            // program captured on rez.
            AddStaticAbility(card => new LoseAllAbilitiesState(pData => pData.Candidate.HostParent == pData.CardSource));

            Subroutine_EndTheRun();
        }
    }

    public class Ravana10 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(1);

            // Two identical subroutines are added, and each one resolves its own chosen
            // subroutine.
            RavanaSub();
            RavanaSub();
        }

        private void RavanaSub()
        {
            // The instruction runs only when FindValidIce finds at least one candidate. The choice
            // then offers subroutines drawn from those same cards.
            AddSubroutineAbility("Resolve 1 subroutine on another rezzed bioroid ice.")
                .Instruction()
                .InstructionCondition(data => FindValidIce(data).Any())
                .Choice(CardDefinitionUtilities.ChooseSubroutineFromCards(FindValidIce))
                .Effects(data =>
                {
                    // The response holds the chosen card's id and the index of its subroutine.
                    // Single expects exactly one of each.
                    var response = data.GetTypedDecision<SelectSubroutinesResponse>();
                    int index = response.ChosenCards.Single();
                    int chosenIndex = response.ChosenIndices.Single();
                    var card = data.GameState.GetInstanceFromId(index);
                    return new ResolveSubroutineEffect(card.GetFinalSubroutines()[chosenIndex], card);
                });
        }

        private List<CardInstance> FindValidIce(AbilityInvocationData data)
        {
            // Candidates are rezzed bioroid ice other than this card that have at least one final
            // subroutine.
            return data.GameState.GetRezzedIce().Where(ice => ice != data.SourceCard && ice.IsBioroid && ice.GetFinalSubroutines().Any()).ToList();
        }
    }

    public class JesminderSareenGirlBehindtheCurtain : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredInterruptAbility()
                .RelevanceCondition(IsRelevant)
                .Instruction()
                .Effects(_ => new PreventTagsEffect(1));
        }

        /// <summary>
        /// Relevant only during a run and only if no tag has been expected since the latest
        /// RunStartRecord, so at most the first tag event in a run is reduced, and only by 1. For
        /// example, the first tag event in a run is offered the prevention, but a second one in the
        /// same run is not.
        /// </summary>
        private bool IsRelevant(AbilityInvocationData data, List<RulesEffect> imminentEffects)
        {
            if (data.GameState.RunState == RunState.None) return false;

            var thisRunStart = data.GameState.TurnHistory.LastOfTypeOrNull<RunStartRecord>();
            if (data.GameState.TurnHistory.Where<TagRecord>(r => r.Timestamp > thisRunStart.Timestamp).Any(r => r.ExpectedTags > 0)) return false;

            return imminentEffects.Any(e => e is TagsEffect { ExpectedAmount: > 0 });
        }
    }

    public class TechTrader : CardRules
    {
        public override void OnInstantiate()
        {
            // The condition checks only that the used ability's activation cost trashes its own
            // card. Each such use gives the Runner 1 credit.
            AddTriggeredAbility(EventTrigger.OnAbilityUsed)
                .TriggerCondition(data => data.TriggerParameters.SubjectAbility!.ActivationCost.TrashThis)
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }

    internal class SuratCityGrid : CardRules
    {
        public override void OnInstantiate()
        {
            // Fires when another card is rezzed in the same server as this card.
            AddTriggeredAbility(EventTrigger.OnOtherRezzed)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Server == data.SourceCard.Server)
                .Instruction()
                .ResolutionTimeActions(SuratRtas);
        }

        /// <summary>
        /// Builds a rez action for every installed card in every server with a 2-credit discount,
        /// and a rez action for every ice with no discount. A pass-priority action is added at the
        /// end so the player can decline. For example, a server with one installed card and two ice
        /// yields three rez actions plus the pass.
        /// </summary>
        private AvailableAction[] SuratRtas(AbilityInvocationData data)
        {
            var list = new List<AvailableAction>();
            foreach (var server in data.GameState.Servers)
            {
                foreach (var nonIceRez in server.GetInstalledCards())
                {
                    var nonIceRezAction = new AvailableAction { Type = PlayerActionType.Rez, Card1 = nonIceRez, CreditCostModifier = -2 };
                    list.Add(nonIceRezAction);
                }

                foreach (var ice in server.Ice)
                {
                    var iceRezAction = new AvailableAction { Type = PlayerActionType.Rez, Card1 = ice };
                    list.Add(iceRezAction);
                }
            }

            var passToEnd = new AvailableAction { Type = PlayerActionType.PassPriority };
            list.Add(passToEnd);
            return list.ToArray();
        }
    }
}
