/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace Obnevio.Connection.Lfso
{
    internal class LFSetTemplateFieldActivity
    {
        public LFSetTemplateFieldActivity()
        {
        }
    }
}
