/*
 * Variable kinds with Local at 0 and Arg at 1.
 */
namespace MsgPack.Compiler
{
	public enum VariableType
	{
		Local,
		Arg
	}
}
