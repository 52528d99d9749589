/*
 * Tracks the free edition's license state in one shared instance created on first access: whether
 * ads show, whether downloads are capped, and whether today's cap of ten has been reached.
 * Download counts, usage counts and the per-product opt-outs live in
 * UserSettingsViewModel.Current, which this class reads and writes. The purchase state comes from
 * App.BillingService.
 * CheckPurchaseOffersAsync offers an upgrade on every fourth use and respects the opt-outs that
 * DontShowOfferAgain records.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace InstaStoriesXamarin.ViewModels
{
    public class LicenseInfoViewModel : NotificationBase
    {
        private const string adsProductId = "InstaStoriesAds";
        private const string unlimitedDownloadProductId = "StoriesUnlimitedDownload";

        private bool isInitializing;
        private bool isFreeEdition = true;
        private static LicenseInfoViewModel current;

        public static LicenseInfoViewModel Current
        {
            get
            {
                // Created lazily on the first read; later reads return the same object.
                if (current is null)
                {
                    current = new LicenseInfoViewModel();
                }

                return current;
            }
        }

        private LicenseInfoViewModel()
        {
            Initialize();
        }

        private bool isAdEnabled;
        private bool isDownloadLimited;

        public bool IsFreeEdition => isFreeEdition;
        public bool IsAdEnabled { get => isAdEnabled; private set => SetProperty(ref isAdEnabled, value); }
        public bool IsDownloadLimited
        {
            get => isDownloadLimited;
            set
            {
                // IsDownloadLimitExceeded is derived from this flag, so its change is announced
                // only when SetProperty reports that the value actually changed.
                bool isChanged = SetProperty(ref isDownloadLimited, value);
                if (isChanged)
                {
                    RaisePropertyChanged(nameof(IsDownloadLimitExceeded));
                }
            }
        }

        public bool IsDownloadLimitExceeded
        {
            get
            {
                // Uncapped downloads never count as exceeded. With the cap on, 10 or more
                // downloads today gives true and 9 gives false.
                if (!IsDownloadLimited)
                {
                    return false;
                }

                if (UserSettingsViewModel.Current.TodayDownloadNumber >= 10)
                {
                    return true;
                }

                return false;
            }
        }

        public void TempInitialize()
        {
            IsAdEnabled = true;
            IsDownloadLimited = false;
        }

        public void Initialize()
        {
            UpdateLicenses();
        }

        public async Task<bool> CheckPurchaseOffersAsync()
        {
            try
            {
                uint usageNumber = UserSettingsViewModel.Current.UsageNumber;
                // Offers only on usage counts 4, 8, 12 and so on; the first test stops a count of
                // 0, which also divides by 4, from qualifying, and a count of 6 goes straight to
                // returning false.
                if (usageNumber >= 4 && usageNumber % 4 == 0)
                {
                    UpdateLicenses();
                    // At most one dialog is shown per check: the unlimited-download offer wins
                    // over the ad-free one, and each is skipped once the user has opted out of it.
                    if (IsDownloadLimited && !UserSettingsViewModel.Current.DontShowUnlimitedDownloadOffer)
                    {
                        await ShowPurchaseDialogAsync(Products.UnlimitedDownload);
                        return true;
                    }
                    else if (IsAdEnabled && !UserSettingsViewModel.Current.DontShowAdFreeOffer)
                    {
                        await ShowPurchaseDialogAsync(Products.AdFree);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Unable to check purchase offer
            }

            return false;
        }

        public async Task ShowPurchaseDialogAsync(Products product)
        {
            string choice = await Application.Current.MainPage.DisplayActionSheet(
                GetPurchaseItemTitleText(product) + "\n" + GetPurchaseItemContentText(product), "Not now", null, "Buy", "Don't show again");
            if (choice == "Buy")
            {
                await PurchaseProductAsync(product);
            }
            else if (choice == "Don't show again")
            {
                DontShowOfferAgain(product, true);
            }
        }

        public async Task PurchaseProductAsync(Products product)
        {
            string productId = product == Products.AdFree ? adsProductId : unlimitedDownloadProductId;
            if (await App.BillingService.PurchaseAsync(productId))
            {
                LicenseInformation_LicenseChanged();
            }
        }

        /// <summary>
        /// Stores the opt-out in user settings so CheckPurchaseOffersAsync skips that offer later;
        /// products without a case here are ignored.
        /// </summary>
        public void DontShowOfferAgain(Products product, bool hide)
        {
            switch (product)
            {
                case Products.AdFree:
                    UserSettingsViewModel.Current.DontShowAdFreeOffer = hide;
                    break;
                case Products.UnlimitedDownload:
                    UserSettingsViewModel.Current.DontShowUnlimitedDownloadOffer = hide;
                    break;
                default:
                    break;
            }
        }

        private void LicenseInformation_LicenseChanged()
        {
            try
            {
                UpdateLicenses();
            }
            catch (Exception)
            {
                return;
            }
        }

        private void UpdateLicenses()
        {
            IsAdEnabled = !App.BillingService.IsPurchased(adsProductId);
            IsDownloadLimited = !App.BillingService.IsPurchased(unlimitedDownloadProductId);
        }

        private string GetPurchaseItemContentText(Products product)
        {
            // Products without a case get an empty string. The count stated here matches the cap
            // of 10 in IsDownloadLimitExceeded, so the two must change together.
            string prompt = string.Empty;
            switch (product)
            {
                case Products.AdFree:
                    prompt = "Don't you like to see ads? You can buy ad-free package";
                    break;
                case Products.UnlimitedDownload:
                    prompt = "You can download 10 stories per day. Upgrade now to download unlimited stories!";
                    break;
                default:
                    break;
            }

            return prompt;
        }

        private string GetPurchaseItemTitleText(Products product)
        {
            string prompt = string.Empty;
            switch (product)
            {
                case Products.AdFree:
                    prompt = "Don't Show Ads";
                    break;
                case Products.UnlimitedDownload:
                    prompt = "Unlimited Download";
                    break;
                default:
                    break;
            }

            return prompt;
        }
    }
}
