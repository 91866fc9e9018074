#pragma warning disable 1591

namespace Licensing {

    internal partial class ProtectedLicenseProvider : System.ComponentModel.LicenseProvider {

        internal partial class LicenseStatus {
            internal bool LoadLicenseData(byte[] data) {
                System.IO.MemoryStream stream;
                System.IO.BinaryReader reader;
                byte[] prefix, body;
                string text;
                string[] parts;
                int i;
                string valueList;
                string[] valueParts;
                int j;
                try {
                    stream = new System.IO.MemoryStream(data);
                    reader = new System.IO.BinaryReader(stream);
                    stream.Position = 0;
                    prefix = reader.ReadBytes(reader.ReadInt32());
                    body = reader.ReadBytes((int)(stream.Length - 4 - prefix.Length));
                    reader.Close();
                    text = System.Text.Encoding.Unicode.GetString(body, 0, body.Length);
                    ErrorList.Clear();
                    ValuesByName.Clear();
                    parts = text.Split(new char[] { '|' });
                    for (i = 0; i < parts.Length / 2; i++) {
                        string key = parts[i * 2];
                        string value = parts[i * 2 + 1];
                        if (key == Resources.StringLookup.GetString(94258)) {
                            AllowTrialExtension = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94302)) {
                            EnforceExpiry = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94336)) {
                            SupportEmail = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94378)) {
                            SupportUrl = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94406)) {
                            LogEvents = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94426)) {
                            CheckOnStartup = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94448)) {
                            AllowOffline = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94470)) {
                            ShowReminder = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94496)) {
                            ValidateOnline = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94524)) {
                            ShowWatermark = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94534)) {
                            UseSecureStorage = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94544)) {
                            AllowExport = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94556)) {
                            RequireActivation = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94564)) {
                            BlockOnTamper = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94588)) {
                            NotifyByMail = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94614)) {
                            BannerText = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94640)) {
                            AutoRenew = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94650)) {
                            AllowUpgrade = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94672)) {
                            ForceUpgrade = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94700)) {
                            AllowDowngrade = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94720)) {
                            BuyUrl = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94750)) {
                            ShowPrices = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94784)) {
                            ReminderDays = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94818)) {
                            DefaultLabel = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94842)) {
                            RetryCount = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94886)) {
                            GraceDays = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94918)) {
                            IsEnabled = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94956)) {
                            AllowRemote = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(94988)) {
                            TrialDays = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95032)) {
                            HasTrial = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95064)) {
                            NextCheck = ParseDate(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95108)) {
                            LogToFile = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95132)) {
                            MaxRetries = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95168)) {
                            ShowDialog = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95186)) {
                            TimeoutSeconds = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95216)) {
                            CacheLocally = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95240)) {
                            CacheMinutes = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95276)) {
                            AllowProxy = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95298)) {
                            MinVersion = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95332)) {
                            Verbose = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95348)) {
                            ShowTrayIcon = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95396)) {
                            AllowOfflineActivation = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95450)) {
                            CheckClock = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95476)) {
                            EnableTelemetry = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95510)) {
                            ShowSplashScreen = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95558)) {
                            ReadOnly = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95584)) {
                            AllowCopy = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95610)) {
                            AllowPrint = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95648)) {
                            AllowSharing = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95694)) {
                            StrictMode = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95730)) {
                            AutoUpdate = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95760)) {
                            AllowBeta = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95784)) {
                            ShowHelp = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95824)) {
                            ShowNag = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95864)) {
                            AllowReset = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95908)) {
                            ShowAbout = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95940)) {
                            TrialMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(95978)) {
                            ExpiredMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96016)) {
                            ActivationMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96066)) {
                            RenewalMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96124)) {
                            ErrorMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96172)) {
                            SuccessMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96214)) {
                            PurchaseMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96250)) {
                            UpgradeMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96302)) {
                            WarningMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96358)) {
                            TamperMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96410)) {
                            ContactMessage = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96454)) {
                            IsValid = ParseBool(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96484)) {
                            WarningDays = ParseInt(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96528)) {
                            LicenseKey = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96572)) {
                            KeyFormat = DecodeBase64String(value);
                        }
                        else if (key == Resources.StringLookup.GetString(96598)) {
                            valueList = DecodeBase64String(value);
                            valueParts = valueList.Split(new char[] { '|' });
                            for (j = 0; j < valueParts.Length / 2; j++) {
                                ValuesByName.Add(
                                    valueParts[j * 2]
                                        .Replace(Resources.StringLookup.GetString(96628), Resources.StringLookup.GetString(9576)),
                                    valueParts[j * 2 + 1]
                                        .Replace(Resources.StringLookup.GetString(96628), Resources.StringLookup.GetString(9576)));
                            }
                        }
                    }
                    if ((((((AllowRemote || HasTrial) || LogToFile) || ShowDialog) || CacheLocally) || AllowProxy)) {
                        Verbose = false;
                    }
                }
                catch {
                    return false;
                }
                return true;
            }
            internal bool ParseBool(string value) {
                if ((value == Resources.StringLookup.GetString(51136))) {
                    return true;
                }
                return false;
            }
            internal int ParseInt(string value) {
                return System.Convert.ToInt32(value);
            }
            internal string DecodeBase64String(string value) {
                if ((value.Length != 0)) {
                    byte[] bytes = System.Convert.FromBase64String(value);
                    return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length)
                                .Trim();
                }
                return "";
            }
            internal System.DateTime ParseDate(string value) {
                string year = value.Substring(0, 4);
                string month = value.Substring(4, 2);
                string day = value.Substring(6, 2);
                return new System.DateTime(System.Convert.ToInt32(year), System.Convert.ToInt32(month), System.Convert.ToInt32(day));
            }
        }

        internal class LicenseActivator {
            private ActivationService client;

            public LicenseActivator(string url) {
                client = new ActivationService(url);
            }

            public byte[] ActivateLicense(byte[] license) {
                return client.Activate(license);
            }
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Web.Services.WebServiceBindingAttribute(Name="ActivationServiceSoap", Namespace="http://tempuri.org/")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        internal class ActivationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
            
            private System.Threading.SendOrPostCallback activateOperationCompleted;
            
            public ActivationService(string url) {
                this.Url = url;
            }
            
            public event ActivateCompletedEventHandler ActivateCompleted;
            
            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
            public byte[] Activate([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] license) {
                object[] results = this.Invoke(Resources.StringLookup.GetString(96644), new object[] {
                            license});
                return ((byte[])(results[0]));
            }
            
            public System.IAsyncResult BeginActivate(byte[] license, System.AsyncCallback callback, object asyncState) {
                return this.BeginInvoke(Resources.StringLookup.GetString(96644), new object[] {
                            license}, callback, asyncState);
            }
            
            public byte[] EndActivate(System.IAsyncResult asyncResult) {
                object[] results = this.EndInvoke(asyncResult);
                return ((byte[])(results[0]));
            }
            
            public void ActivateAsync(byte[] license) {
                this.ActivateAsyncWithState(license, null);
            }
            
            public void ActivateAsyncWithState(byte[] license, object userState) {
                if ((this.activateOperationCompleted == null)) {
                    this.activateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateOperationCompleted);
                }
                this.InvokeAsync(Resources.StringLookup.GetString(96644), new object[] {
                            license}, this.activateOperationCompleted, userState);
            }
            
            private void OnActivateOperationCompleted(object arg) {
                if ((this.ActivateCompleted != null)) {
                    System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                    this.ActivateCompleted(this, new ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
                }
            }
            
            public void CancelActivateAsync(object userState) {
                base.CancelAsync(userState);
            }
        }
        
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        internal partial class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
            
            private object[] results;
            
            internal ActivateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                    base(exception, cancelled, userState) {
                this.results = results;
            }
            
            public byte[] Result() {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
