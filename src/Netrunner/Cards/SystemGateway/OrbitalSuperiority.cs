/*
 * When scored, penalizes the Runner in one of two ways, depending on whether the Runner is already
 * tagged.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Agenda
    public class OrbitalSuperiority : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility( EventTrigger.OnScore )
                .Instruction()
                .Effects( data =>
                {
                    // An untagged Runner gets 1 tag; a Runner who is already tagged takes 4 meat
                    // damage instead, so exactly one of the two effects is returned.
                    if ( !data.GameState.IsRunnerTagged() )
                    {
                        return new TagsEffect( 1 );
                    }

                    return new DamageEffect( 4, DamageType.Meat );
                } );
        }
    }
}
