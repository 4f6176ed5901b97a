using Sources.Backend.Extension;
using Sources.Backend.Service.Common;
using Xamarin.Forms;

namespace Sources.Backend.Manager
{
    public sealed class ErrorManager
    {
        /**  singleton pattern  ***/
        public ErrorManager()
        {
            //singleton pattern
        }

		static readonly ErrorManager _instance = new ErrorManager();
		public static ErrorManager Instance
		{
			get{ 
                return _instance;
			}
        }

        /// <summary>
        /// Only three domain and code pairs produce an alert. Any other error is dropped silently.
        /// </summary>
        public void PresentError(WSError error)
		{
			if(error.Domain == WSError.DomainCode.WSInternet && error.Code == WSError.ErrorCode.WSInternetAccessError){
                this.DisplayErrorMessage("Vous n'ête pas connecté à internet");
            } else if(error.Domain == WSError.DomainCode.WSZenralia && error.Code == WSError.ErrorCode.WSBadXmlFormatError){
                this.DisplayErrorMessage("Mauvais format XML");
			} else if(error.Domain == WSError.DomainCode.WSZenralia && error.Code == WSError.ErrorCode.WSObsoleteVersionError) {
                this.DisplayErrorMessage("Vous devez mettre à jour l'application pour pouvoir continuer à l'utiliser");
			}
		}
        /// <summary>
        /// The flag keeps only one alert on screen at a time. Messages that arrive while an alert
        /// is open are discarded, not queued.
        /// </summary>
        private bool _isErrorBeingDisplayed;
		public void DisplayErrorMessage(string message)
		{
			// The flag is set as soon as it is checked, before the alert is posted to the main
			// thread, so a second call made meanwhile finds it set.
			if(!this._isErrorBeingDisplayed){
				this._isErrorBeingDisplayed = true;
				Device.BeginInvokeOnMainThread(() =>
				{
					Application currentApp = Xamarin.Forms.Application.Current;
                    var task = currentApp.MainPage.DisplayAlert("Alert", message, "OK");
					task.ContinueWith(alertTask =>
					{
						// The flag is cleared once the alert task completes, which re-enables
						// alerts.
						_isErrorBeingDisplayed = false;
					});
				});
			}
		}
	}
}
