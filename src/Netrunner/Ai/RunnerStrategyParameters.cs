/*
 * Runner-side tuning values, each a public double or int field, so RandomizeParameters and
 * GetDictionary from AiStrategyParameters cover every one. Randomizing scales each value by its
 * own factor and rounds ints afterwards, so small integer thresholds barely move or stay fixed.
 */
namespace Netrunner.Ai {
    public class RunnerStrategyParameters : AiStrategyParameters {
        /// <summary>
        /// Has no initializer, so it is 0.0, and randomizing keeps it at 0.
        /// </summary>
        public double IceThreatScoreIfCannotBeRezzed;
        public double CharmOffensivePotentialPerPrintedCost = 0.1;
        public double CleanGetawayAdditionalRunPotential = 0.5;
        public double MaintenanceAccessRunAssistance = 1.0;
        public double DetenteAdditionalPotentialFirstRun = 0.5;
        public double FransofiaWardRunAssistance = 1.0;
        public double IlluminationExtraValueFromDiscount = 0.5;
        public double AzimatRunPotentialPerTrashCreditCost = 0.1;
        public double ShredRunAssistance = 1.0;

        // TurnAi
        public int RunnerEconomyThresholdDefault = 12;
        /// <summary>
        /// With the default factors 0.8 to 1.2, this 7 scales to 5.6 to 8.4 and rounds to 6, 7 or
        /// 8.
        /// </summary>
        public int RunnerEconomyThresholdOneIce = 7;
        /// <summary>
        /// 2 scales to 1.6 to 2.4, which always rounds back to 2, so randomizing with the default
        /// factors never changes it.
        /// </summary>
        public int RunnerEconomyThresholdNoIce = 2;
        public double IceThreatThreshold = 1.0;

        // RunPathing
        public double MinPotentialToRun = 0.5;
        public double RunPathMinimumAssistedvalue = 1.1;
        public double MinPotentialToRunNextBest = 1.0;
        public double MinPotentialAfterModification = 0.5;
        public double NextBestPotentialPerRunnerCredit = 0.2;
        public double NextBestPotentialPerRunnerClick = 0.3;
        public double NextBestPotentialPerDamage = 0.4;
        /// <summary>
        /// Also an int of 2, so it likewise stays fixed under the default factors.
        /// </summary>
        public int PointsLeftToLossForLastResort = 2;

        // RunnerStrategy
        public double NonAgendaServerPotentialDefault = 1.0;
        public double NonAgendaServerPotentialHQEmpty = 1.3;
        public double ArchivesPotentialPerFacedownCard = 0.2;
        public double HQPotentialPerAgendaProbability = 2.0;
        public double RemoteExtraPotentialForKnownAgenda = 1.0;
        public double RootHostileCardPotentialDefault = 1.0;
        public double RootHostileCardPotentialPerAdvancement = 1.0;
        public double RootCardPotentialPerCreditCost = 0.1;
        public double ServerPotentialFallback = 0.5;

        public double IceThreatScoreDefault = 3.0;
        public double IceThreatScoreCostMultiplier = 1.0;
        public double IceThreatScoreMultForBreaker = 0.2;
        public double IceThreatScoreCorpCreditMult = 1.0;
        public double PotentialPerAdditionalAccess = 0.5;
        public double PotentialForGainingInformation = 0.1;
        public double HQExtraPotentialAgendaDensityMult = 1.0;

        /// <summary>
        /// 4 scales to 3.2 to 4.8 and rounds to 3, 4 or 5.
        /// </summary>
        public int MinTagsToGoTagMe = 4;
        /// <summary>
        /// 3 scales to 2.4 to 3.6 and rounds to 2, 3 or 4.
        /// </summary>
        public int LeechReservedMU = 3;
        public double RedTeamAdditionalRunPotential = 0.5;
        public double ConduitPotentialForGainingVirus = 0.5;
        public double OverclockRunAssistance = 1.0;
        public double TakeADiveRunPotential = 0.5;
        public double KompromatRunPotential = 0.5;
        /// <summary>
        /// Declared double, so unlike the int fields it can become fractional when randomized, e.g.
        /// 4 * 1.1 = 4.4.
        /// </summary>
        public double KompromatMinimumIceValue = 4;
        public double ChainReactionRunPotential = 0.5;
        public double TungstenTailorRunAssistance = 0.5;
        public double NurseHanhRunPotential = 0.3;
        public double BakerRunAssistance = 1.0;
        public double AircheckRunAssistance = 1.0;
        /// <summary>
        /// 2 stays 2 under the default factors, as does SipaReservedMU below.
        /// </summary>
        public int ReadWriteShareReservedMU = 2;
        public int SipaReservedMU = 2;
        public double SipaRunAssistance = 0.5;
        public double WordOnTheStreetAgendaProbabilityThreshold = 0.5;
        /// <summary>
        /// Another int of 2 that randomizing with the default factors leaves unchanged.
        /// </summary>
        public int LampadesStealthCreditsRequired = 2;
        public int MinMemoryUnitsForHackerspace = 4;
    }
}
