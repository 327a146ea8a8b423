// Only using lines name this namespace (InputTest.cs, GeneratingTarget.cs).
namespace AimTool
{
}
