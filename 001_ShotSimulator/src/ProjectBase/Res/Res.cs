// Only a using line names this namespace (ProjectBase/UI/UIManager.cs): ResourceManager is global.
namespace ProjectBase.Res
{
}
