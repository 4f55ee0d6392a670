/*
 * Program that hosts other programs and has a paid ability searching the deck for a virus card.
 * The paid ability costs one click and one credit, and the card found is revealed and added to
 * hand. Djinn can host non-icebreaker programs whose memory costs total at most 3. DjinnState
 * keeps the cards it hosts from counting toward memory.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Djinn : CardRules
    {
        /// <summary>
        /// Static state added in OnInstantiate, so it applies while the card's static abilities are
        /// active.
        /// </summary>
        public class DjinnState : StateEffect
        {
            public override bool CountMemoryCost(CardInstance ci)
            {
                // Returns false for any card hosted on Djinn (Owner), which leaves those cards out
                // of the memory count.
                return !Owner.HostChildren.Contains(ci);
            }
        }

        public override void OnInstantiate()
        {
            var pa = AddPaidAbility(new Costs { Credits = 1, Clicks = 1 });
            pa.Instruction_SearchDeckForOneCard(
                    (data, card) => card.GetFinalSubtypes().Contains(Subtype.Virus))
                .Instruction_RevealAndAddSearchedCardToHand();
            
            AddStaticAbility(ci => new DjinnState());
        }

        public override bool CanHostCard(CardInstance thisCard, CardInstance target)
        {
            // Only programs may be hosted, and any card with the Icebreaker subtype is refused.
            return target.IsProgram && !target.GetFinalSubtypes().Contains(Subtype.Icebreaker);
        }

        public override int GetHostMUCapacity() => 3;

        public override bool OverHostLimit(List<CardInstance> hostedcards)
        {
            // The variable holds the remaining host capacity. For example, hosted programs costing
            // 2 and 1 leave 0, which fits. A third program costing 1 drives it to -1, which
            // reports over the limit.
            var credits = GetHostMUCapacity();
            foreach (var ci in hostedcards)
            {
                credits -= ci.GetFinalMemoryCost();
            }

            if (credits >= 0)
                return false;
            return true;
        }
    }
}
