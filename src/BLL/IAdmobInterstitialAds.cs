using System.Threading.Tasks;

namespace CobranzaApp.BLL
{
    /// <summary>
    /// Contract for showing a full-screen ad; callers await the returned task.
    /// </summary>
    public interface IAdmobInterstitialAds
    {
        /// <summary>
        /// Displays an Admob interstitial ad with the provided ad id.
        /// </summary>
        Task Display(string adId);
    }
}
