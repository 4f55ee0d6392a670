/*
 * Records one activation of an ability: the ability, its invocation data, the controlling side and
 * a subroutine index. Convert builds a copy whose Ability and Data are resolved through a
 * ConversionContext instead of being shared. ToString renders a label chosen by ability type.
 */
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Engine
{
	public class AbilityActivation
	{
		public Ability Ability;
		public int AbilityActivationId;
		public AbilityInvocationData Data;
		public PlayerSide Controller;

		public int SubroutineIndex;

		public AbilityActivation Convert(ConversionContext context)
		{
			AbilityActivation converted = new AbilityActivation();
			// The pair is registered before Ability and Data are resolved, so the context already
			// maps this activation to the copy while those lookups run.
			context.AddAbilityActivation(this, converted);
			converted.AbilityActivationId = AbilityActivationId;
			converted.Controller = Controller;
			converted.SubroutineIndex = SubroutineIndex;
			converted.Ability = context.GetAbility(Ability);
			converted.Data = context.GetAbilityInvocationData(Data);
			return converted;
		}

		public bool Optional => Ability.IsOptionalTrigger;

		public override string ToString()
		{
			const string target_separator = "|";

			// A null Ability returns before Data is read. In the Triggered case, triggers A and B
			// on a card give "Card - A|B".
			if (Ability==null)
			{
				return "Game Invoked";
			}
			switch(Ability.AbilityType)
			{
				case AbilityType.Triggered:
					return string.Format("{0} - {1}", Data.SourceCard, string.Join(target_separator, Ability.Triggers.Select(t => t.ToString())));
				case AbilityType.StaticTrigger:
					return string.Format("{0} - Static Trigger", Data.SourceCard);
				case AbilityType.Paid:
					return string.Format("{0} - Paid: {1}", Data.SourceCard, Ability.DescriptionString);
				case AbilityType.Subroutine:
					return string.Format("{0} - Subroutine: {1}", Data.SourceCard, Ability.DescriptionString);
				case AbilityType.Play:
					return string.Format("{0} - Play", Data.SourceCard);
				case AbilityType.Basic:
					return "Basic Ability";
				default:
					return "???";
			}
		}
	}
}
