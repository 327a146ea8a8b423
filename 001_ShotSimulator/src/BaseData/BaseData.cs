// Only using lines (33 Shot Simulator files) name this namespace; no type is taken from it.
namespace BaseData
{
}
