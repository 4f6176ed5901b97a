/*
 * Adds a Forget extension method on Task whose body is empty.
 */
using System.Threading.Tasks;
namespace Sources.Backend.Extension
{
    internal static class TaskExtensions
    {
        public static void Forget(this Task task)
        {
        }
    }
}
