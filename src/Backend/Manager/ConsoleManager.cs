using lorrotec;
using Xamarin.Forms;

namespace Sources.Backend.Manager
{
    public sealed class ConsoleManager
    {
        /**  singleton pattern  ***/
       public ConsoleManager()
        {
            //singleton pattern
        }

		/// <summary>
		/// A static readonly field is created once by the type initializer, so every caller shares
		/// one instance.
		/// </summary>
		static readonly ConsoleManager _instance = new ConsoleManager();
		public static ConsoleManager Instance
		{
			get{ 
                return _instance;
			}
		}

		/// <summary>
		/// Every log call in the app goes through here, and is handed to the console hook that the
		/// platform's start registered.
		/// </summary>
		public void WriteLine(string text)
		{
			DependencyService.Get<IConsoleHelper>()?.WriteLine(text);
		}
	}
}
