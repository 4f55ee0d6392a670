using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class TGTBT : CardRules
    {
        public override void OnInstantiate()
        {
            //  Targeted Generation Testbed is revealed while the runner is accessing it.
            StaticAbility_RevealWhileAccessed();
            //  When Targeted Generation Testbed is accessed, give 1[Tag].
            AddTriggeredAbility(EventTrigger.OnAccessed).Instruction().Effects((data) => new TagsEffect(1));
        }
    }
}
