/*
 * Abstraction for writing one line of text to a console output.
 */
namespace lorrotec
{
    public interface IConsoleHelper
    {
        void WriteLine(string text);
    }
}
