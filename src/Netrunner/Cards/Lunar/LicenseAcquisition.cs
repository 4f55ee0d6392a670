/*
 * On score, offers the Corporation a cost-free install of any asset or upgrade from HQ or
 * Archives, or a pass, then a credit-free rez of the chosen card. The two steps share data through
 * the invocation store. The install choice saves its Card1 under card_to_rez, and the rez step
 * reads it back.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class LicenseAcquisition : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction()
                .ResolutionTimeActions(LicenseAcquisitionInstallRTA)
                .Description("Install and rez 1 asset or upgrade from HQ or Archives, ignoring all costs")
                .OnRta((data, availableAction) => data.Store("card_to_rez", availableAction.Card1))
                .SupressCheckpoint()
                .Instruction()
                .ResolutionTimeActions(LicenseAcquisitionRezRTA);
        }

        private static AvailableAction[] LicenseAcquisitionRezRTA(AbilityInvocationData data)
        {
            var cardToRez = data.Retrieve<CardInstance>("card_to_rez");
            // A null card, such as the unset Card1 of the pass action, yields an empty action
            // list, so the ability ends without a rez.
            if (cardToRez == null) return new AvailableAction[0];
            
            return new[]
            {
                new AvailableAction
                {
                    // Only credit costs are waived here, whereas the install step waives all
                    // costs.
                    Type = PlayerActionType.Rez,
                    Card1 = cardToRez,
                    IgnoreCreditCosts = true
                }
            };
        }
        
        private AvailableAction[] LicenseAcquisitionInstallRTA(AbilityInvocationData data)
        {
            var actionLibrary = new List<CardInstance>();
            actionLibrary.AddRange(data.GameState.HQ.Hand.Where(c => c.Info.Type == CardType.Asset || c.Info.Type == CardType.Upgrade));
            // HQ candidates are listed before Archives candidates; the pass action is appended
            // after both.
            actionLibrary.AddRange(data.GameState.Archives.Discard.Where(c => c.Info.Type == CardType.Asset || c.Info.Type == CardType.Upgrade));

            var ret = actionLibrary.Select(c => new AvailableAction
            {
                Type = PlayerActionType.InstallCorp,
                Card1 = c,
                IgnoreAllCosts = true
            }).ToList();
            
            ret.Add(new AvailableAction
            {
                Type = PlayerActionType.PassPriority
            });

            return ret.ToArray();
        }
    }
}
