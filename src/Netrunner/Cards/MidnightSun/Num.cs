using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	/// <summary>
	/// Basic icebreaking program.
	/// </summary>
	public class Num : CardRules
	{
		public override void OnInstantiate()
		{
			// Delegates to the shared breaker helper with Sentry as the subtype.
			StandardIcebreakingAbility(2, 1, Subtype.Sentry);
		}
	}
}
