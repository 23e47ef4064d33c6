/*
 * Requires implementers to expose a readable and replaceable Configuration property.
 */
namespace MobileEventTracker
{
	public interface IConfigurable{
		Configuration Configuration{get;set;}
	}

}
