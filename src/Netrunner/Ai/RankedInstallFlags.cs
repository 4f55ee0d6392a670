/*
 * A parameterless new or default leaves Inhibit false, unlike the constructor's default of true.
 */
namespace Netrunner.Ai {
    public struct RankedInstallFlags {
        public bool PriorityOnly { get; set; }
        public bool Inhibit { get; set; }

        public RankedInstallFlags(bool priorityOnly = false, bool inhibit = true)
        {
            PriorityOnly = priorityOnly;
            Inhibit = inhibit;
        }
    }
}
