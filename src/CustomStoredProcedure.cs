/*
 * Settable string record of a name, return type and ID.
 */
namespace DBCodeGenerator
{
	public class CustomStoredProcedure
	{
		public string Name {get; set;}
		public string ReturnType {get; set;}
		public string ID {get; set;}
	}
}
