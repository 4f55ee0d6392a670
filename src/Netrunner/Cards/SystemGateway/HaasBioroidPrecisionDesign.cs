using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    public class HaasBioroidPrecisionDesign : CardRules
    {
        /// <summary>
        /// The condition stops the trigger from firing while Archives is empty, so there is always
        /// a card to return to HQ.
        /// </summary>
        public override void OnInstantiate()
        {
            // 1 max hand size
            AddStaticAbility((card) => new MaxHandSizeModifierStateEffect(1, PlayerSide.Corporation));

            // "When another card is scored:"
            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                    AddTriggeredAbility(EventTrigger.OnOtherScored)
                    .AbilityCondition(data => data.GameState.Archives.Discard.Count() > 0)
                    .Instruction()
                    .Optional(),
                    (data) => data.GameState.Archives.Discard
                )
                .Effects(
                    (data) => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ));
        }
    }

    public class Pharos : CardRules
    {
        /// <summary>
        /// The bonus is a step, not a ramp: 2 tokens give +0, and 3 or more give +5.
        /// </summary>
        public override void OnInstantiate()
        {
            // "You can advance this ice"
            StaticAbility_CanBeAdvanced();
            // "While this ice has 3 or more advancement tokens on it, it gets +5[Strength]"
            StaticAbility_ModifyOwnStrength((pData) => pData.CardSource.AdvancementTokens >= 3 ? 5 : 0);

            // [Subroutine] Give the Runner 1 tag.
            AddSubroutineAbility("Give the Runner 1 tag.")
            .Instruction()
            .Effects((data) => new TagsEffect(1));

            // [Subroutine] [Subroutine] End the run
            Subroutine_EndTheRun();
            // Each call adds its own end-the-run subroutine. Removing one call leaves a single
            // subroutine.
            Subroutine_EndTheRun();

        }
    }

    public class Ping : CardRules
    {
        /// <summary>
        /// The condition only compares the current server with this ice's server, and it is checked
        /// on every rez of this ice.
        /// </summary>
        public override void OnInstantiate()
        {
            // "When you rez this ice during a run against this server, give the Runner 1 tag."
            AddTriggeredAbility(EventTrigger.OnRez)
            .Description("When you rez this ice during a run against this server, give the Runner 1 tag.")
            .TriggerCondition(
                data => data.GameState.CurrentServer == data.SourceCard.Server
            )
            .Instruction()
            .Effects(
                data => new TagsEffect(1)
            );

            // "[Subroutine] End the run"
            Subroutine_EndTheRun();
        }
    }

    public class Tithe : CardRules
    {
        /// <summary>
        /// Subroutines follow the order of the calls: the damage first, then the Corp gains 1
        /// credit.
        /// </summary>
        public override void OnInstantiate()
        {
            // [Subroutine] Do 1 net damage.
            Subroutine_Damage(1, DamageType.Net, true);

            // [Subroutine] Gain 1[Credits]
            AddSubroutineAbility("Gain 1{credit}.")
            .Instruction()
            .Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 1));
        }
    }

    public class Whitespace : CardRules
    {
        /// <summary>
        /// The credit check runs when the second subroutine resolves, after the first has taken 3.
        /// A Runner with 9 credits drops to 6 and the run ends.
        /// </summary>
        public override void OnInstantiate()
        {
            // [Subroutine] The runner loses 3[Credits]
            AddSubroutineAbility("The Runner loses 3{credit}.")
            .Instruction()
            .Effects((data) => new LoseCreditsEffect(PlayerSide.Runner, 3));

            // [Subroutine] If the runner has 6[Credits] or less, end the run
            AddSubroutineAbility("If the Runner has 6{credit} or less, end the run.")
            .Instruction()
            .InstructionCondition((data) => data.GameState.RunnerCredits <= 6)
            .Effects((data) => new EndTheRunEffect());

        }
    }
}
