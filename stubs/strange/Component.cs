// Stand-in for StrangeIoC (strange.extensions.injector.api): this code only names the type
// strange.extensions.injector.api.Component in a using alias that it never uses, so this is an
// empty marker type.
namespace strange.extensions.injector.api
{
	public class Component
	{
	}
}
