// Only using lines name this namespace (AboutUsView.cs, CourseView.cs).
namespace Codes.UI.model.sys
{
}
