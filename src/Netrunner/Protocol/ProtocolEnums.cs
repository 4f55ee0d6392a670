/*
 * Protocol enums for card-choice reasons, credit source kinds and server kinds.
 */
namespace Netrunner.Protocol
{
    public enum ChooseCardsRequestReason
    {
        None,
        InstallTrash,
        EffectCost,
        Search,
        ChooseTargets,
        EotDiscard,
    }

    public enum CreditSourceType
    {
        Pool,
        BadPublicity,
        Temp,
        Card,
        /// <summary>
        /// None is value 4 here, not 0, so default(CreditSourceType) is Pool.
        /// </summary>
        None,
    }

    public enum ServerType
    {
        HQ,
        RnD,
        Archives,
        Remote,
    }
}
