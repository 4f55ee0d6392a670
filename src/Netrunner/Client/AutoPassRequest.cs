/*
 * Bundles the client's auto-pass settings, the last game state it received and the pending
 * decision request into one object.
 */
using Netrunner.Protocol;

namespace Netrunner.Client{
	public class AutoPassRequest
	{

		public AutoPassRequest(AutoPassSettings settings_, ClientGameState lastGameState_, DecisionRequest request_)
		{
			Settings = settings_;
			LastGameStateReceived = lastGameState_;
			Request = request_;
		}

		public AutoPassSettings Settings;
		public ClientGameState LastGameStateReceived;
		public DecisionRequest Request;

	}
}
