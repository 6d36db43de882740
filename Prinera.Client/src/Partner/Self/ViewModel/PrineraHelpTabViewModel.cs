/*
 * Supplies the data for a help/about tab, all filled in once by Initialize in the constructor. Its
 * inputs are the product definition held in app settings, localized strings, the deployment
 * settings and the website base URI from the resolved service connection manager. The base URI is
 * placed into localized URI templates. The product SKU decides whether the SKU, upgrade link,
 * storage tooltip and enterprise role are shown, and the authentication type and partner decide
 * whether the user name is hidden. The error-report command raises OnErrorWindowOpenRequested
 * through UIAccessHelper.SafeInvoke.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Prinera.Client.Commands;
using Prinera.Client.ViewModel.Base;
using Prinera.ClientServerShared;
using Prinera.ClientServerShared.ClientServiceConnectionManager;
using Prinera.ClientServerShared.ProductService;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.Utilities;
using Prinera.Contracts;
using Prinera.Utilities.Localization;
using Prinera.Utilities.UI;

namespace Prinera.Client.Partner.Self.ViewModel
{
    public class PrineraHelpTabViewModel : ModelObject, IPrineraHelpTabViewModel
    {

        #region Private MemberVariables

        private string _applicationVersion;
        private string _productName;
        private string _contactSupportUri;
        private string _helpFaqUri;
        private string _skuString;
        private string _username;
        private string _toolTipText;
        private string _enterpriseUserRole;

        private ICommand _reportErrorCommnd;
        private string _productUpgradeUri;
        private bool _isSkuVisible;
        private bool _isUpgradeAndMoreInfoShown;
        private string _unRegisteredUpgradeMessage;

        #endregion

        #region Constants
        /// <summary>
        /// Used to turn MaxVideoLengthSecs into whole minutes for the tooltip.
        /// </summary>
        private const int SecsPerMin = 60;
        #endregion

        #region Event Handlers
        /// <summary>
        /// Raised only by ReportError, through the UI access helper.
        /// </summary>
        public  event EventHandler<EventArgs> OnErrorWindowOpenRequested;
        #endregion

        #region Constructors

        public PrineraHelpTabViewModel()
        {
            Initialize();
        }
        #endregion

        #region Public Properties
        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string ContactSupportUri
        {
            get { return _contactSupportUri; }
            set
            {
                _contactSupportUri = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        public string HelpFaqUri
        {
            get { return _helpFaqUri; }
            set
            {
                _helpFaqUri = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsSkuVisible
        {
            get { return _isSkuVisible; }
            set
            {
                _isSkuVisible = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Recomputed from settings on every read: true only for Enterprise or EnterpriseLimited,
        /// and false when no product definition is stored.
        /// </summary>
        public bool IsEnterpriseProductSku
        {
            get
            {
                var product = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");
                return product != null && (product.CurrentProductSku == ProductSku.Enterprise || product.CurrentProductSku == ProductSku.EnterpriseLimited);
            }
            set
            {
                // The value is discarded; the setter only raises a change notification so that
                // bindings read the getter again.
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool IsUpgradeAndMoreInfoShown
        {
            get { return _isUpgradeAndMoreInfoShown; }
            set
            {
                _isUpgradeAndMoreInfoShown = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string ProductUpgradeUri
        {
            get { return _productUpgradeUri; }
            set
            {
                _productUpgradeUri = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }
        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set
            {
                _applicationVersion = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string SKUString
        {
            get { return _skuString; }
            set
            {
                _skuString = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Starts as "Visible" and is switched to "Collapsed" when Username is set to null or
        /// empty, or when Initialize detects an Open login for the Prinera partner.
        /// </summary>
        private string _usernameVisibility = "Visible";
        public string Username
        {
            get { return _username; }
            set
            {
                // An empty name collapses the stored visibility, but a non-empty one never sets it
                // back to "Visible", and only this property's change is announced.
                _username = value;
                if (string.IsNullOrEmpty(_username))
                {
                    _usernameVisibility = "Collapsed";
                }
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }


        public string UserNameVisibility
        {
            get { return _usernameVisibility; }
            set
            {
                _usernameVisibility = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string ToolTipText
        {
            get { return _toolTipText; }
            set
            {
                _toolTipText = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string EnterpriseUserRole
        {
            get { return _enterpriseUserRole; }
            set
            {
                _enterpriseUserRole = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        public string UnRegisteredUpgradeMessage
        {
            get { return _unRegisteredUpgradeMessage; }
            set
            {
                _unRegisteredUpgradeMessage = value;
                FirePropertyChangedEvent(MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion

        #region Private Methods
        private void Initialize()
        {
            // Dereferenced below with no null check, so a product definition must be stored before
            // this view model is built.
            var product = AppSettings.Instance.GetValue<ProductFeatureDefinition>("PRINERA_PRODUCT_DEFINITION");

            // The version text is the localized prefix followed by a fixed version string.
            ApplicationVersion = LocalizationManager.GetValue("F_AppVersion") + "4.70.0.0";

            // The suffix depends on the deployment type: personal capture gets one localized name,
            // and every other type gets the lecture-capture name.
            ProductName = LocalizationManager.GetValue("F_AppProduct") + 
                          (new DeploymentSettings().ApplicationType == Contracts.Deployment.AppType.PersonalCapture ? LocalizationManager.GetValue("PrineraPersonalCapture") : LocalizationManager.GetValue("PrineraLectureCapture"));

            // Resolved once and placed into the {0} slot of each localized URI template below.
            var baseAddress = AppComposer.Resolve<IServiceConnectionManager>().GetWebsiteBaseUri();

            var contactSupportUri = LocalizationManager.GetValue("S_ContactSupportUri");
            ContactSupportUri = string.Format(contactSupportUri, baseAddress);

            var helpFaqUri = LocalizationManager.GetValue("S_HelpFAQUri");
            HelpFaqUri = string.Format(helpFaqUri, baseAddress);

            // The SKU is shown when the product has no client-feature block or uses Prinera
            // storage.
            IsSkuVisible = product.ClientFeature == null || product.ClientFeature.UsePrineraStorage;
            // For example, an Enterprise product with no ClientFeature shows the SKU but not the
            // upgrade link, and a Plus product never shows it.
            IsUpgradeAndMoreInfoShown = IsSkuVisible && product.CurrentProductSku != ProductSku.Plus 
                                                   && !IsEnterpriseProductSku;

            if (IsSkuVisible)
            {
                var productUpgradeUri = LocalizationManager.GetValue("S_UpgradeUri");
                ProductUpgradeUri = string.Format(productUpgradeUri, baseAddress);

                var productDef = product;
                var skuString = LocalizationManager.GetValue("S_AppSku");
                SKUString = skuString + productDef.CurrentProductSku.GetDescription();

                // Byte counts are turned into readable sizes by IOHelper before they are placed in
                // the tooltip.
                var storageLimit = IOHelper.FormatByteSize(productDef.StorageLimit);
                var storageUsed = IOHelper.FormatByteSize(productDef.StorageUsed);
                // Integer division truncates: 5400 seconds gives 90, and 150 seconds gives 2.
                var recTime = productDef.MaxVideoLengthSecs / SecsPerMin;

                var accountStorage = LocalizationManager.GetValue("S_AccountStorageLimit");
                var nl = Environment.NewLine;
                var accountStorageUsed = LocalizationManager.GetValue("S_AccountStorageUsed");
                var tRecTime = LocalizationManager.GetValue("S_AccountRecordingTimeLimit");

                // Builds three lines: the storage limit, the storage used, and the recording-time
                // template with " " plus the minutes in its {0} slot, for example "... 90".
                ToolTipText = string.Format(accountStorage + " " + storageLimit + nl + accountStorageUsed + " " + storageUsed + nl +
                                string.Format(tRecTime, " " + recTime));

                if (IsEnterpriseProductSku)
                {
                    // The match is made on the lower-cased role, so "FullUser" or "full" both
                    // select the full-user text, while a null, empty or any other role selects the
                    // limited text.
                    if (!string.IsNullOrEmpty(product.UserRole) && product.UserRole.ToLower().Contains("full"))
                    {
                        EnterpriseUserRole = LocalizationManager.GetValue("S_EnterpriseFullUser");
                    }
                    else
                    {
                        EnterpriseUserRole = LocalizationManager.GetValue("S_EnterpriseLimitedUser");
                    }
                }
            }

            // When no email is stored, Username stays null and the visibility keeps its "Visible"
            // default.
            string username = AppSettings.Instance.GetValue<string>("USER_EMAIL");
            if (!string.IsNullOrEmpty(username)) Username = LocalizationManager.GetValue("S_AppUser") + username;

            // The "Authentication_Type" setting must be present, because ToString is called on it
            // directly.
            if (AppSettings.Instance["Authentication_Type"].ToString() == "Open" &&
                          new DeploymentSettings().Partner == Contracts.Deployment.PartnerNames.Prinera )
            {
                // Written to the backing field, so no change notification is raised for the
                // upgrade message.
                _unRegisteredUpgradeMessage = LocalizationManager.GetValue("S_UnRegisteredUpgradeMessage");
                UserNameVisibility = "Collapsed";
            }
        }

        public ICommand ReportErrorCommnd
        {
            // Created on first read and cached for later bindings.
            get { return _reportErrorCommnd ?? (_reportErrorCommnd = new DelegateCommand(ReportError, CanReportError)); }
        }

        private bool CanReportError()
        {
            return true;
        }


        private void ReportError()
        {
            // The null check runs inside the delegate, so it sees the subscribers present at the
            // moment the helper executes the delegate.
            System.Windows.Forms.MethodInvoker methodInvoker = new System.Windows.Forms.MethodInvoker(() =>
            {
                if (OnErrorWindowOpenRequested != null)
                {
                    OnErrorWindowOpenRequested(this, new EventArgs());
                }
            });
            UIAccessHelper.SafeInvoke(methodInvoker);
        }

        #endregion
    }
}
