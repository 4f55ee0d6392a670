namespace Netrunner.Engine {
public partial class CardInstance { }
}
