// The Parameters/*.cs files import this namespace but use no type from it; the declaration makes
// the import resolve.
namespace Backend.UserApi.Interfaces.Parameters
{
}
