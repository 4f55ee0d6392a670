/*
 * Action window state; ActionTaken flags whether an action was taken.
 */
namespace Netrunner.Engine
{
	internal class ActionWindow : RulesStateMachine
	{

		public bool ActionTaken = false;

		public override string ToString()
		{
			return "Action Window";
		}
	}
}
