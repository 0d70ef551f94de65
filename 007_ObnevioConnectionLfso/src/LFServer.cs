/*
 * Declares an internal server type that has no members.
 */
namespace Obnevio.Connection.Lfso
{
  class LFServer
  {
  }
}
