/*
 * A log entry for clients: text tagged with the side that caused it, the side allowed to see it, a
 * category, and a verbosity that has only one level.
 */
namespace Netrunner.Protocol
{
    public class GameLogEvent
    {
        public enum EventCategory
        {
            Unknown,
            PlayerAction,
            Effect,
            Rules,
            ResolutionChoice,
            DevTool,
        }

        public enum EventVerbosity
        {
            Standard,
        }

        public string Text;
        public PlayerSide SourcePlayer;
        public PlayerSide VisibleToPlayer;
        public EventCategory Category;
        public EventVerbosity Verbosity;
    }
}
