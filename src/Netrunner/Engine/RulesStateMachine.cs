/*
 * Base for rules state objects, giving each a copy operation driven by a ConversionContext.
 */
using System;

namespace Netrunner.Engine
{
	public abstract class RulesStateMachine
	{
		public GameSession GameSessionForDiagnostics;
		/// <summary>
		/// MemberwiseClone shares every reference field until a subclass's PostConvert replaces it.
		/// The pair is registered first, so lookups made inside PostConvert can find this copy.
		/// </summary>
		public RulesStateMachine Convert(ConversionContext context)
		{
			RulesStateMachine converted = (RulesStateMachine)MemberwiseClone();
			context.AddRulesStateMachine(this, converted);
			converted.GameSessionForDiagnostics = context.GameSession;
			PostConvert(converted, context);
			return converted;
		}
		
		protected virtual void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
		}
	}
}
