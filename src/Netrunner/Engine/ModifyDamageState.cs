/*
 * Returns a modifier of one for meat damage whose context card is on the owner's side, and zero
 * otherwise, including a null context.
 */
namespace Netrunner.Engine
{
    public class ModifyDamageState : StateEffect
    {
        public override int GetDamageModifier(CardInstance context, DamageType type)
        {
            if (type != DamageType.Meat || context == null || context.Info.Side != this.Owner.Info.Side)
            {
                return 0;
            }

            return 1;
        }
    }
}
