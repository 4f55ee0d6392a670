namespace Netrunner.Engine {
public partial class CardInstance { }
}
namespace QuickJSON { public class JSONParser {} public class JSONValue {} }
