/*
 * Enforces trial and activation limits for a licensed component and talks to an activation web
 * service. A SOAP client proxy sends license bytes to the service in one of three ways: a blocking
 * call, a Begin/End pair, or an event-raising async call whose results are wrapped in a
 * completed-event args type. Three timer-driven checkers track an expiry date, a count of used
 * days and a run count. Each one locks the shared SyncRoot, updates LicenseState and saves it to
 * the registry and two files; on expiry it releases engine resources, stops its timer, may show a
 * message and may end the process. The date and days checkers hold references to each other and
 * advance each other's counters, so both must be wired together before their timers fire. A
 * separate handler reacts to an invalid license the same way, and a static reminder timer ends the
 * process shortly after a message is shown.
 */
namespace LicenseActivation
{
    internal partial class ActivationLicenseProvider : global::System.ComponentModel.LicenseProvider
    {
        internal partial class ActivationService : global::System.Web.Services.Protocols.SoapHttpClientProtocol
        {
            /// <summary>
            /// Subscribers are combined into one delegate field that OnActivateCompleted invokes.
            /// The Synchronized accessors lock the instance, so concurrent subscribe and
            /// unsubscribe calls cannot lose a handler.
            /// </summary>
            public event ActivationLicenseProvider.ActivateCompletedEventHandler ActivateCompleted
            {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add
                {
                    // Ordinary delegate combination: a handler added twice runs twice, and each
                    // removal takes away one occurrence.
                    this.activateCompletedHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove
                {
                    this.activateCompletedHandler -= value;
                }
            }

            /// <summary>
            /// Sends the license bytes as a base64Binary element in a wrapped, literal SOAP request
            /// and blocks until the reply arrives. The operation name passed to Invoke is looked up
            /// through LocalizedStrings rather than written inline.
            /// </summary>
            [return: global::System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
            [global::System.Web.Services.Protocols.SoapDocumentMethod("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            public byte[] Activate([global::System.Xml.Serialization.XmlElement(DataType = "base64Binary")] byte[] license)
            {
                string methodName = ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122286);
                object[] array4 = new object[1];
                array4[0] = license;
                // Invoke takes the arguments in parameter order and returns the response values in
                // an array whose element 0 is the returned license. A SOAP fault or transport
                // failure surfaces as an exception from this call, so there is no error return
                // value to check.
                object[] results = this.Invoke(methodName, array4);
                return (byte[])results[0];
            }

            /// <summary>
            /// Begin half of the asynchronous pair. The request starts in the background and
            /// callback runs when it finishes. The returned IAsyncResult must be handed to
            /// EndActivate to get the bytes or to rethrow the failure.
            /// </summary>
            public global::System.IAsyncResult BeginActivate(byte[] license, global::System.AsyncCallback callback, object asyncState)
            {
                return this.BeginInvoke(ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122306), new object[1]
                {
                license
                }, callback, asyncState);
            }

            /// <summary>
            /// Completes a BeginActivate call and blocks if the call has not finished yet. Any
            /// error from the call is thrown here; otherwise element 0 of the result array is cast
            /// to the returned license bytes.
            /// </summary>
            public byte[] EndActivate(global::System.IAsyncResult asyncResult)
            {
                return (byte[])base.EndInvoke(asyncResult)[0];
            }

            /// <summary>
            /// Event-based async form without user state; the result is reported only through
            /// ActivateCompleted.
            /// </summary>
            public void ActivateAsync(byte[] license)
            {
                this.ActivateAsync(license, null);
            }

            public void ActivateAsync(byte[] license, object userState)
            {
                // The completion delegate is created lazily once and reused for every later call,
                // so all calls report through the same OnActivateCompleted.
                if ((object)this.activateCompletedCallback == null)
                {
                    this.activateCompletedCallback = OnActivateCompleted;
                }
                string methodName = ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122326);
                // InvokeAsync runs the request in the background and calls the completion delegate
                // with an InvokeCompletedEventArgs as its state. userState identifies this call,
                // both for CancelActivateAsync and for the completed event.
                this.InvokeAsync(methodName, new object[1]
                {
                license
                }, this.activateCompletedCallback, userState);
            }

            /// <summary>
            /// Converts the protocol's generic completion args into ActivateCompletedEventArgs,
            /// carrying over the raw results, error, cancelled flag and user state. When nobody has
            /// subscribed, the completion is dropped without inspecting the state object.
            /// </summary>
            private void OnActivateCompleted(object state)
            {
                if ((object)this.activateCompletedHandler != null)
                {
                    global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeCompletedEventArgs = (global::System.Web.Services.Protocols.InvokeCompletedEventArgs)state;
                    this.activateCompletedHandler(this, new ActivationLicenseProvider.ActivateCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
                }
            }

            /// <summary>
            /// Cancels the pending ActivateAsync call that was started with the same userState
            /// object.
            /// </summary>
            public void CancelActivateAsync(object userState)
            {
                base.CancelAsync(userState);
            }
        }

        /// <summary>
        /// Completion arguments for ActivateAsync. They keep the service's raw result array so that
        /// Result can unwrap the returned license bytes only when it is asked for.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        [global::System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
        [global::System.ComponentModel.DesignerCategory("code")]
        internal class ActivateCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
        {
            private object[] results;

            internal ActivateCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState)
                : base(exception, cancelled, userState)
            {
                // The array is stored as given. Result checks the error and cancelled state before
                // it indexes the array.
                this.results = results;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public byte[] Result()
            {
                // Throws when the call failed (wrapping the error) or was cancelled, so the cast
                // of element 0 runs only for a successful reply.
                base.RaiseExceptionIfNecessary();
                return (byte[])this.results[0];
            }
        }

        /// <summary>
        /// Handles an invalid license once, when its timer fires. It stops its timer and releases
        /// engine resources, then optionally shows the configured invalid-license message and may
        /// end the process.
        /// </summary>
        private class LicenseCheckHandler
        {
            /// <summary>
            /// Set by the creator after construction. RunCheck disposes it first, so the handler
            /// acts on a single tick.
            /// </summary>
            internal global::System.Threading.Timer CheckTimer;

            private ActivationLicenseProvider.LicenseSettings settings;

            private global::System.Reflection.Assembly assembly;

            public LicenseCheckHandler(ActivationLicenseProvider.LicenseSettings settings, global::System.Reflection.Assembly assembly)
            {
                this.assembly = assembly;
                this.settings = settings;
            }

            /// <summary>
            /// Every step sits inside catch-all blocks, so no failure escapes onto the timer
            /// thread. A failing step only skips the remaining statements of its own try.
            /// </summary>
            internal void RunCheck(object timerState)
            {
                try
                {
                    // Disposing first stops any further ticks. The empty catch ignores a timer
                    // that is missing or was already disposed.
                    this.CheckTimer.Dispose();
                }
                catch
                {
                }
                try
                {
                    // SetMode(SysIO) is set before the status is read. A Port status releases the
                    // resource as a port and a Log status releases it as a log. Both checks run,
                    // and the second reads the status again after any change made by the first.
                    ActivationLicenseProvider.ProtectionRuntime.Engine.Current().SetMode(ActivationLicenseProvider.ProtectionMode.Level.SysIO);
                    if (ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetStatus() == ActivationLicenseProvider.ServiceStatus.Kind.Port)
                    {
                        ActivationLicenseProvider.ProtectionRuntime.Engine.Current().ReleasePort(ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetResource());
                    }
                    if (ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetStatus() == ActivationLicenseProvider.ServiceStatus.Kind.Log)
                    {
                        ActivationLicenseProvider.ProtectionRuntime.Engine.Current().ReleaseLog(ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetResource());
                    }
                    if (this.settings.ShowInvalidMessage)
                    {
                        // The reminder first fires after 90,000 ms and then every 30,000 ms, and
                        // its first tick ends the process. Showing the invalid message therefore
                        // schedules termination about 90 seconds later even when TerminateOnExpiry
                        // is off. It starts before ShowMessage, so it runs even if that call has
                        // not returned.
                        global::LicenseActivation.ActivationLicenseProvider.RestartTimerCallback.ReminderTimer = new global::System.Threading.Timer(new global::System.Threading.TimerCallback(new ActivationLicenseProvider.RestartTimerCallback().OnTick), null, 90000, 30000);
                        if (this.settings.TerminateOnExpiry)
                        {
                            try
                            {
                                // Passes false to SetWindowEnabled for the process's main window
                                // before the message is shown. A missing window or a failing call
                                // is ignored.
                                global::LicenseActivation.ActivationLicenseProvider.SetWindowEnabled(global::System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                            }
                            catch
                            {
                            }
                        }
                        string message = this.settings.InvalidMessage;
                        global::LicenseActivation.ActivationLicenseProvider.ShowMessage(message);
                    }
                    // Runs after ShowMessage has returned, so when the message is enabled the user
                    // sees it before the process is ended through its own handle.
                    if (this.settings.TerminateOnExpiry)
                    {
                        try
                        {
                            global::LicenseActivation.ActivationLicenseProvider.TerminateProcess(global::LicenseActivation.ActivationLicenseProvider.GetCurrentProcessHandle(), 1);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Callback for the static reminder timer; its first tick ends the process.
        /// </summary>
        private class RestartTimerCallback
        {
            /// <summary>
            /// Static, so only one reminder timer is tracked. Every expiry path that starts a
            /// reminder overwrites this reference with its new timer.
            /// </summary>
            internal static global::System.Threading.Timer ReminderTimer;

            internal void OnTick(object timerState)
            {
                // Disposing first keeps the periodic timer from firing again while termination
                // runs. Unlike the termination call, this step is not inside the try.
                ReminderTimer.Dispose();
                try
                {
                    global::LicenseActivation.ActivationLicenseProvider.TerminateProcess(global::LicenseActivation.ActivationLicenseProvider.GetCurrentProcessHandle(), 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Expiry-date checker driven by a timer. On each tick it moves the stored last-check time
        /// forward, but only if the clock has not gone back, and saves the serialized state. Once
        /// that time reaches ExpirationDate, it counts a hit and may enforce expiry. It shares its
        /// counting with DaysChecker, which must be assigned before the first tick.
        /// </summary>
        private class DateLicenseChecker
        {
            /// <summary>
            /// Assigned by the creator. It is disposed when expiry is enforced, so checking stops
            /// after that.
            /// </summary>
            internal global::System.Threading.Timer CheckTimer;

            /// <summary>
            /// With DelayedNotification on, expiry is enforced only on the tick where HitCount
            /// equals this value.
            /// </summary>
            internal int ExpiredCount;

            /// <summary>
            /// Counts expiry hits from this checker and from the days checker, which also
            /// increments it.
            /// </summary>
            internal int HitCount;

            /// <summary>
            /// Paired days checker. Its NotifyCount is advanced here on every expiry-date hit.
            /// </summary>
            internal ActivationLicenseProvider.DaysLicenseChecker DaysChecker;

            private ActivationLicenseProvider.LicenseSettings settings;

            private ActivationLicenseProvider.LicenseState state;

            private global::System.Type hostType;

            /// <summary>
            /// Key and IV handed to LicenseState.Serialize on every save. The arrays are kept by
            /// reference, not copied.
            /// </summary>
            private byte[] keyBytes;

            private byte[] ivBytes;

            public DateLicenseChecker(ActivationLicenseProvider.LicenseSettings settings, ActivationLicenseProvider.LicenseState state, global::System.Type hostType, byte[] keyBytes, byte[] ivBytes)
            {
                this.keyBytes = new byte[0];
                this.ivBytes = new byte[0];
                this.settings = settings;
                this.state = state;
                this.hostType = hostType;
                this.keyBytes = keyBytes;
                this.ivBytes = ivBytes;
            }

            /// <summary>
            /// Runs under SyncRoot, the same lock the other checkers take, so their state updates,
            /// saves and counter changes never interleave.
            /// </summary>
            internal void CheckDate(object timerState)
            {
                global::System.Threading.Monitor.Enter(global::LicenseActivation.ActivationLicenseProvider.SyncRoot);
                try
                {
                    // LastCheck only moves forward, and a save only happens, when the clock is at
                    // or after the stored LastCheck. If the clock is set back, LastCheck keeps its
                    // later value and the expiry test below still uses it.
                    if (global::System.DateTime.Compare(global::System.DateTime.Now, this.state.LastCheck) >= 0)
                    {
                        this.state.LastCheck = global::System.DateTime.Now;
                        try
                        {
                            // Registry copy. The key lives under the current-user hive, or under
                            // the local-machine hive when UseMachineScope returns true. Subkey and
                            // value names come from LocalizedStrings. Any failure, such as lacking
                            // rights to the machine hive, is swallowed and the file copies are
                            // still attempted.
                            string registryPath = ActivationLicenseProvider.StorageKeys.RegistryRoot;
                            string text = global::LicenseActivation.ActivationLicenseProvider.StoragePrefix + ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122346);
                            global::Microsoft.Win32.RegistryKey registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                            if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                            {
                                registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                            }
                            // Opened read-only just to learn whether the subkey exists; it is
                            // created only when missing.
                            global::Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey(registryPath + text, writable: false);
                            if (registryKey2 == null)
                            {
                                registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                                if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                                {
                                    registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                                }
                                registryKey2 = registryKey.CreateSubKey(registryPath + text);
                            }
                            registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                            if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                            {
                                registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                            }
                            // Reopened with write access to set the value. If the key still cannot
                            // be opened, nothing is written to the registry.
                            registryKey2 = registryKey.OpenSubKey(registryPath + text, writable: true);
                            if (registryKey2 != null)
                            {
                                // Each store calls Serialize on its own with the same key and IV,
                                // so every copy reflects the state as updated above.
                                registryKey2.SetValue(ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122352), this.state.Serialize(this.keyBytes, this.ivBytes));
                                registryKey2.Close();
                            }
                        }
                        catch
                        {
                        }
                        // Second copy, written into the directory of the host type's assembly. It
                        // is written only when that path is non-empty and a file exists at it.
                        // Each copy has its own try, so one failed write does not skip the others.
                        try
                        {
                            if (ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString().Length > 0 && global::System.IO.File.Exists(ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString()))
                            {
                                global::LicenseActivation.ActivationLicenseProvider.WriteLicenseFile(global::System.IO.Path.GetDirectoryName(ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString()), ActivationLicenseProvider.LicenseFileName, this.state.Serialize(this.keyBytes, this.ivBytes));
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            // Third copy under the common application data folder. The path is
                            // built by plain concatenation, so DataFolder must supply the
                            // separators. FileMode.Create replaces any existing file.
                            global::System.IO.FileStream fileStream = new global::System.IO.FileStream(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.CommonApplicationData) + ActivationLicenseProvider.StorageKeys.DataFolder + ActivationLicenseProvider.LicenseFileName, global::System.IO.FileMode.Create, global::System.IO.FileAccess.ReadWrite);
                            // The serialized text is written as UTF-16 bytes with no byte-order
                            // mark.
                            byte[] bytes = global::System.Text.Encoding.Unicode.GetBytes(this.state.Serialize(this.keyBytes, this.ivBytes));
                            fileStream.Write(bytes, 0, bytes.Length);
                            fileStream.Close();
                        }
                        catch
                        {
                        }
                    }
                    // Compares the stored LastCheck with ExpirationDate, not the current time, so
                    // setting the clock back after expiry still counts as expired.
                    if (this.state.LastCheck >= this.settings.ExpirationDate)
                    {
                        // Each checker advances both its own counter and its partner's, so both
                        // counters count hits from either checker. With both starting at 0, a date
                        // hit, then a days hit, then a date hit leave HitCount and NotifyCount at
                        // 3 each.
                        this.DaysChecker.NotifyCount++;
                        this.HitCount++;
                        // Without DelayedNotification the just-incremented count is positive, so
                        // the first hit enforces. With it, enforcement happens only on the hit
                        // that makes HitCount exactly equal ExpiredCount.
                        if ((this.settings.DelayedNotification && this.ExpiredCount == this.HitCount) || (!this.settings.DelayedNotification && this.HitCount > 0))
                        {
                            try
                            {
                                // Same SetMode and release sequence as the invalid-license
                                // handler, run before the check timer is stopped.
                                ActivationLicenseProvider.ProtectionRuntime.Engine.Current().SetMode(ActivationLicenseProvider.ProtectionMode.Level.SysIO);
                                if (ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetStatus() == ActivationLicenseProvider.ServiceStatus.Kind.Port)
                                {
                                    ActivationLicenseProvider.ProtectionRuntime.Engine.Current().ReleasePort(ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetResource());
                                }
                                if (ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetStatus() == ActivationLicenseProvider.ServiceStatus.Kind.Log)
                                {
                                    ActivationLicenseProvider.ProtectionRuntime.Engine.Current().ReleaseLog(ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetResource());
                                }
                                // Stopping the check timer here means this checker enforces expiry
                                // at most once.
                                this.CheckTimer.Dispose();
                                if (this.settings.ShowDateMessage)
                                {
                                    string text2 = this.settings.DateMessage;
                                    // Fills the expiration-date and current-date placeholders
                                    // using DateTime's default, culture-dependent ToString format.
                                    text2 = text2.Replace(ActivationLicenseProvider.StorageKeys.ExpirationDateToken, this.settings.ExpirationDate.ToString());
                                    text2 = text2.Replace(ActivationLicenseProvider.StorageKeys.CurrentDateToken, global::System.DateTime.Now.ToString());
                                    if (this.settings.TerminateOnExpiry)
                                    {
                                        // As in the invalid-license path, the reminder is started
                                        // and the main window disabled before the message. The
                                        // process then still ends about 90 seconds later if
                                        // ShowMessage has not returned by then.
                                        global::LicenseActivation.ActivationLicenseProvider.RestartTimerCallback.ReminderTimer = new global::System.Threading.Timer(new global::System.Threading.TimerCallback(new ActivationLicenseProvider.RestartTimerCallback().OnTick), null, 90000, 30000);
                                        try
                                        {
                                            global::LicenseActivation.ActivationLicenseProvider.SetWindowEnabled(global::System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    global::LicenseActivation.ActivationLicenseProvider.ShowMessage(text2);
                                }
                                // Ends the process after the message returns, or straight away
                                // when no message is configured. Any failure is ignored.
                                if (this.settings.TerminateOnExpiry)
                                {
                                    try
                                    {
                                        global::LicenseActivation.ActivationLicenseProvider.TerminateProcess(global::LicenseActivation.ActivationLicenseProvider.GetCurrentProcessHandle(), 1);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                finally
                {
                    // Released in finally, so an exception from this tick, for example from an
                    // unassigned DaysChecker, cannot leave SyncRoot held and block the other
                    // checkers.
                    global::System.Threading.Monitor.Exit(global::LicenseActivation.ActivationLicenseProvider.SyncRoot);
                }
            }
        }

        /// <summary>
        /// Used-days checker driven by a timer. On each tick it adds the whole days elapsed since
        /// LastDay to UsedDays and resets LastDay to today's midnight. It then saves the count to
        /// the engine and the three stores, and enforces expiry once UsedDays exceeds MaxDays.
        /// DateChecker must be assigned before the first tick.
        /// </summary>
        private class DaysLicenseChecker
        {
            internal global::System.Threading.Timer CheckTimer;

            private ActivationLicenseProvider.LicenseSettings settings;

            private ActivationLicenseProvider.LicenseState state;

            /// <summary>
            /// With DelayedNotification on, expiry is enforced only on the hit where NotifyCount
            /// equals this value.
            /// </summary>
            internal int ExpiredCount;

            /// <summary>
            /// Counts expiry hits from this checker and from the date checker, which also
            /// increments it.
            /// </summary>
            internal int NotifyCount;

            /// <summary>
            /// Paired date checker. Its HitCount is advanced here on every used-days hit.
            /// </summary>
            internal ActivationLicenseProvider.DateLicenseChecker DateChecker;

            private global::System.Type hostType;

            private byte[] keyBytes;

            private byte[] ivBytes;

            public DaysLicenseChecker(ActivationLicenseProvider.LicenseSettings settings, ActivationLicenseProvider.LicenseState state, global::System.Type hostType, byte[] keyBytes, byte[] ivBytes)
            {
                this.keyBytes = new byte[0];
                this.ivBytes = new byte[0];
                this.settings = settings;
                this.state = state;
                this.hostType = hostType;
                this.keyBytes = keyBytes;
                this.ivBytes = ivBytes;
            }

            internal void CheckDays(object timerState)
            {
                global::System.Threading.Monitor.Enter(global::LicenseActivation.ActivationLicenseProvider.SyncRoot);
                try
                {
                    int previousDays = this.state.UsedDays;
                    // The test reduces to whether the whole days since LastDay are non-zero. Days
                    // truncates toward zero, and Abs also counts a clock moved back as elapsed
                    // days. A LastDay 3 days and 5 hours earlier gives 3, so UsedDays 10 becomes
                    // 13. Anything under 24 hours gives 0, and nothing changes or is saved.
                    if (previousDays != this.state.UsedDays + global::System.Math.Abs(global::System.DateTime.Now.Subtract(this.state.LastDay).Days))
                    {
                        this.state.UsedDays += global::System.Math.Abs(global::System.DateTime.Now.Subtract(this.state.LastDay).Days);
                        // LastDay is set to midnight of today, so partial days carry forward.
                        // After a tick at 18:00, a tick at 06:00 the next day measures 30 hours
                        // from midnight and adds 1.
                        global::System.DateTime dateTime = new global::System.DateTime(global::System.DateTime.Now.Year, global::System.DateTime.Now.Month, global::System.DateTime.Now.Day);
                        this.state.LastDay = dateTime;
                        // The engine gets the new count first. The registry and file saves then
                        // run as in the date checker, with names from their own LocalizedStrings
                        // ids.
                        ActivationLicenseProvider.ProtectionRuntime.Engine.Current().SaveDayCount(this.state.UsedDays);
                        try
                        {
                            string registryPath = ActivationLicenseProvider.StorageKeys.RegistryRoot;
                            string text = global::LicenseActivation.ActivationLicenseProvider.StoragePrefix + ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122358);
                            global::Microsoft.Win32.RegistryKey registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                            if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                            {
                                registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                            }
                            global::Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey(registryPath + text, writable: false);
                            if (registryKey2 == null)
                            {
                                registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                                if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                                {
                                    registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                                }
                                registryKey2 = registryKey.CreateSubKey(registryPath + text);
                            }
                            registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                            if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                            {
                                registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                            }
                            registryKey2 = registryKey.OpenSubKey(registryPath + text, writable: true);
                            if (registryKey2 != null)
                            {
                                registryKey2.SetValue(ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122364), this.state.Serialize(this.keyBytes, this.ivBytes));
                                registryKey2.Close();
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            if (ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString().Length > 0 && global::System.IO.File.Exists(ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString()))
                            {
                                global::LicenseActivation.ActivationLicenseProvider.WriteLicenseFile(global::System.IO.Path.GetDirectoryName(ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString()), ActivationLicenseProvider.LicenseFileName, this.state.Serialize(this.keyBytes, this.ivBytes));
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            global::System.IO.FileStream fileStream = new global::System.IO.FileStream(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.CommonApplicationData) + ActivationLicenseProvider.StorageKeys.DataFolder + ActivationLicenseProvider.LicenseFileName, global::System.IO.FileMode.Create, global::System.IO.FileAccess.ReadWrite);
                            byte[] bytes = global::System.Text.Encoding.Unicode.GetBytes(this.state.Serialize(this.keyBytes, this.ivBytes));
                            fileStream.Write(bytes, 0, bytes.Length);
                            fileStream.Close();
                        }
                        catch
                        {
                        }
                    }
                    // Strict comparison: with MaxDays 30, day 30 is still allowed and enforcement
                    // starts at 31.
                    if (this.state.UsedDays > this.settings.MaxDays)
                    {
                        ActivationLicenseProvider.DateLicenseChecker dateChecker = this.DateChecker;
                        // Mirrors the date checker: the partner's HitCount and this NotifyCount
                        // advance together on every used-days hit.
                        dateChecker.HitCount++;
                        this.NotifyCount++;
                        // Without DelayedNotification the first hit enforces. With it, enforcement
                        // happens only on the hit that makes NotifyCount equal ExpiredCount.
                        if ((this.settings.DelayedNotification && this.ExpiredCount == this.NotifyCount) || (!this.settings.DelayedNotification && this.NotifyCount > 0))
                        {
                            try
                            {
                                ActivationLicenseProvider.ProtectionRuntime.Engine.Current().SetMode(ActivationLicenseProvider.ProtectionMode.Level.SysIO);
                                if (ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetStatus() == ActivationLicenseProvider.ServiceStatus.Kind.Port)
                                {
                                    ActivationLicenseProvider.ProtectionRuntime.Engine.Current().ReleasePort(ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetResource());
                                }
                                if (ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetStatus() == ActivationLicenseProvider.ServiceStatus.Kind.Log)
                                {
                                    ActivationLicenseProvider.ProtectionRuntime.Engine.Current().ReleaseLog(ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetResource());
                                }
                                // Stops further ticks, so this checker enforces expiry at most
                                // once.
                                this.CheckTimer.Dispose();
                                if (this.settings.ShowDaysMessage)
                                {
                                    // This branch runs only when UsedDays > MaxDays, so the
                                    // difference is negative and the clamp shows 0. MaxDays 30
                                    // with UsedDays 32 gives -2, displayed as 0.
                                    int num = this.settings.MaxDays - this.state.UsedDays;
                                    if (num < 0)
                                    {
                                        num = 0;
                                    }
                                    string text3 = this.settings.DaysMessage;
                                    // Replaces the used-days, maximum-days and remaining-days
                                    // placeholders in turn, the last with the clamped value.
                                    text3 = text3.Replace(ActivationLicenseProvider.StorageKeys.UsedDaysToken, this.state.UsedDays.ToString());
                                    text3 = text3.Replace(ActivationLicenseProvider.StorageKeys.MaxDaysToken, this.settings.MaxDays.ToString());
                                    text3 = text3.Replace(ActivationLicenseProvider.StorageKeys.RemainingDaysToken, num.ToString());
                                    // Same reminder and window-disable sequence as the other
                                    // paths, started before the message is shown.
                                    if (this.settings.TerminateOnExpiry)
                                    {
                                        global::LicenseActivation.ActivationLicenseProvider.RestartTimerCallback.ReminderTimer = new global::System.Threading.Timer(new global::System.Threading.TimerCallback(new ActivationLicenseProvider.RestartTimerCallback().OnTick), null, 90000, 30000);
                                        try
                                        {
                                            global::LicenseActivation.ActivationLicenseProvider.SetWindowEnabled(global::System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    global::LicenseActivation.ActivationLicenseProvider.ShowMessage(text3);
                                }
                                if (this.settings.TerminateOnExpiry)
                                {
                                    try
                                    {
                                        global::LicenseActivation.ActivationLicenseProvider.TerminateProcess(global::LicenseActivation.ActivationLicenseProvider.GetCurrentProcessHandle(), 1);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                finally
                {
                    // Released in finally so that a failing tick cannot leave SyncRoot held.
                    global::System.Threading.Monitor.Exit(global::LicenseActivation.ActivationLicenseProvider.SyncRoot);
                }
            }
        }

        /// <summary>
        /// Run-count checker. Each call counts one run, saves the count to the engine and the three
        /// stores, and enforces once RunCount reaches MaxRuns. It has no delayed notification and
        /// no partner checker.
        /// </summary>
        private class RunCountLicenseChecker
        {
            internal global::System.Threading.Timer CheckTimer;

            private ActivationLicenseProvider.LicenseSettings settings;

            private ActivationLicenseProvider.LicenseState state;

            private global::System.Type hostType;

            private byte[] keyBytes;

            private byte[] ivBytes;

            public RunCountLicenseChecker(ActivationLicenseProvider.LicenseSettings settings, ActivationLicenseProvider.LicenseState state, global::System.Type hostType, byte[] keyBytes, byte[] ivBytes)
            {
                this.keyBytes = new byte[0];
                this.ivBytes = new byte[0];
                this.settings = settings;
                this.state = state;
                this.hostType = hostType;
                this.keyBytes = keyBytes;
                this.ivBytes = ivBytes;
            }

            /// <summary>
            /// Holds SyncRoot for the whole call, like the other checkers, so run counting never
            /// interleaves with their date or day updates.
            /// </summary>
            internal void CheckRuns(object timerState)
            {
                global::System.Threading.Monitor.Enter(global::LicenseActivation.ActivationLicenseProvider.SyncRoot);
                try
                {
                    // Counted before the limit test, so with MaxRuns 5 the fifth call already
                    // enforces.
                    this.state.RunCount++;
                    ActivationLicenseProvider.ProtectionRuntime.Engine.Current().SaveRunCount(this.state.RunCount);
                    try
                    {
                        // Same registry save routine as the other checkers, with names taken from
                        // this checker's own LocalizedStrings ids.
                        string registryPath = ActivationLicenseProvider.StorageKeys.RegistryRoot;
                        string text = global::LicenseActivation.ActivationLicenseProvider.StoragePrefix + ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122370);
                        global::Microsoft.Win32.RegistryKey registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                        if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                        {
                            registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                        }
                        global::Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey(registryPath + text, writable: false);
                        if (registryKey2 == null)
                        {
                            registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                            if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                            {
                                registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                            }
                            registryKey2 = registryKey.CreateSubKey(registryPath + text);
                        }
                        registryKey = global::Microsoft.Win32.Registry.CurrentUser;
                        if (global::LicenseActivation.ActivationLicenseProvider.UseMachineScope())
                        {
                            registryKey = global::Microsoft.Win32.Registry.LocalMachine;
                        }
                        registryKey2 = registryKey.OpenSubKey(registryPath + text, writable: true);
                        if (registryKey2 != null)
                        {
                            registryKey2.SetValue(ActivationLicenseProvider.StringResolver.LocalizedStrings.Get(122376), this.state.Serialize(this.keyBytes, this.ivBytes));
                            registryKey2.Close();
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString().Length > 0 && global::System.IO.File.Exists(ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString()))
                        {
                            global::LicenseActivation.ActivationLicenseProvider.WriteLicenseFile(global::System.IO.Path.GetDirectoryName(ActivationLicenseProvider.StringResolver.LocalizedStrings.GetAssemblyPath(this.hostType.Assembly).ToString()), ActivationLicenseProvider.LicenseFileName, this.state.Serialize(this.keyBytes, this.ivBytes));
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        global::System.IO.FileStream fileStream = new global::System.IO.FileStream(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.CommonApplicationData) + ActivationLicenseProvider.StorageKeys.DataFolder + ActivationLicenseProvider.LicenseFileName, global::System.IO.FileMode.Create, global::System.IO.FileAccess.ReadWrite);
                        byte[] bytes = global::System.Text.Encoding.Unicode.GetBytes(this.state.Serialize(this.keyBytes, this.ivBytes));
                        fileStream.Write(bytes, 0, bytes.Length);
                        fileStream.Close();
                    }
                    catch
                    {
                    }
                    // Inclusive comparison, unlike the days checker's strict one. The release
                    // steps and timer disposal that follow are not inside a catch-all, so an
                    // exception from them leaves the method, with the lock still released by
                    // finally.
                    if (this.state.RunCount >= this.settings.MaxRuns)
                    {
                        ActivationLicenseProvider.ProtectionRuntime.Engine.Current().SetMode(ActivationLicenseProvider.ProtectionMode.Level.SysIO);
                        if (ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetStatus() == ActivationLicenseProvider.ServiceStatus.Kind.Port)
                        {
                            ActivationLicenseProvider.ProtectionRuntime.Engine.Current().ReleasePort(ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetResource());
                        }
                        if (ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetStatus() == ActivationLicenseProvider.ServiceStatus.Kind.Log)
                        {
                            ActivationLicenseProvider.ProtectionRuntime.Engine.Current().ReleaseLog(ActivationLicenseProvider.ProtectionRuntime.Engine.Current().GetResource());
                        }
                        this.CheckTimer.Dispose();
                        if (this.settings.ShowRunsMessage)
                        {
                            // RunCount is at least MaxRuns here, so the remainder is zero or
                            // negative and clamps to 0. MaxRuns 5 with RunCount 6 gives -1,
                            // displayed as 0.
                            int num = this.settings.MaxRuns - this.state.RunCount;
                            if (num < 0)
                            {
                                num = 0;
                            }
                            string text2 = this.settings.RunsMessage;
                            // Replaces the used-runs, maximum-runs and remaining-runs placeholders
                            // in turn, the last with the clamped value.
                            text2 = text2.Replace(ActivationLicenseProvider.StorageKeys.UsedRunsToken, this.state.RunCount.ToString());
                            text2 = text2.Replace(ActivationLicenseProvider.StorageKeys.MaxRunsToken, this.settings.MaxRuns.ToString());
                            text2 = text2.Replace(ActivationLicenseProvider.StorageKeys.RemainingRunsToken, num.ToString());
                            // The reminder timer and window disable come before the message, so
                            // the process still ends about 90 seconds later if ShowMessage has not
                            // returned.
                            if (this.settings.TerminateOnExpiry)
                            {
                                global::LicenseActivation.ActivationLicenseProvider.RestartTimerCallback.ReminderTimer = new global::System.Threading.Timer(new global::System.Threading.TimerCallback(new ActivationLicenseProvider.RestartTimerCallback().OnTick), null, 90000, 30000);
                                try
                                {
                                    global::LicenseActivation.ActivationLicenseProvider.SetWindowEnabled(global::System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
                                }
                                catch
                                {
                                }
                            }
                            global::LicenseActivation.ActivationLicenseProvider.ShowMessage(text2);
                        }
                        // Ends the process after the message, or straight away when no message is
                        // configured. Failures are ignored.
                        if (this.settings.TerminateOnExpiry)
                        {
                            try
                            {
                                global::LicenseActivation.ActivationLicenseProvider.TerminateProcess(global::LicenseActivation.ActivationLicenseProvider.GetCurrentProcessHandle(), 1);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                finally
                {
                    // Released in finally, so any exception in this method still frees SyncRoot
                    // for the other checkers.
                    global::System.Threading.Monitor.Exit(global::LicenseActivation.ActivationLicenseProvider.SyncRoot);
                }
            }
        }

        [global::System.Runtime.InteropServices.ComVisible(true)]
        internal partial struct WrappedHandle
        {
            /// <summary>
            /// Pairs an arbitrary object with a native handle value. The struct only stores both
            /// and hands them back unchanged.
            /// </summary>
            internal object TargetObject;

            internal global::System.IntPtr HandleValue;

            public WrappedHandle(object target, global::System.IntPtr handle)
            {
                this.TargetObject = target;
                this.HandleValue = handle;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public object Target()
            {
                return this.TargetObject;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public global::System.IntPtr Handle()
            {
                return this.HandleValue;
            }

            /// <summary>
            /// The explicit conversion yields only the handle and drops the target object, so code
            /// that needs a raw IntPtr can cast the struct directly.
            /// </summary>
            public static explicit operator global::System.IntPtr(ActivationLicenseProvider.WrappedHandle wrapped)
            {
                return wrapped.HandleValue;
            }
        }
    }
}
