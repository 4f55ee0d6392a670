/*
 * State of accessing a single card: its step, whether a choice is awaited and the effect behind
 * it. PostConvert remaps the card and the effect.
 */
namespace Netrunner.Engine
{
	public class IndividualCardAccess : RulesStateMachine
	{

		public CardInstance Card;
		public IndividualAccessState State;
		public bool AwaitingChoice;
		public RulesEffect SourceEffect;

		protected override void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
			(converted as IndividualCardAccess).Card = context.GetCardInstance(Card);
			(converted as IndividualCardAccess).SourceEffect = context.GetRulesEffect(SourceEffect);
		}
	}
}
