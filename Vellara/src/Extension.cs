/*
 * Runs the add-in's AutoCAD load and unload hooks and lazily creates helpers (add-in properties,
 * message settings, trace switch, xdata access) that are kept in static fields for the whole
 * process. On load, Initialize validates the user settings, creates the data directory and wires
 * the document-manager and options-dialog events. It also writes the licence status to the command
 * line and defers any licensing dialog to the first Idle event, whose handler unsubscribes itself.
 * InstallOrRemoveOverrules attaches or detaches the polyline draw overrule, registering the xdata
 * application in the active drawing first, and a static flag keeps install and removal paired.
 * Terminate removes the overrule and only traces any failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Vellara.CopyProtectionServices;
using Vellara.Exceptions;
using Vellara.Properties;
using Vellara.Wpf;
using Vellara.Wrappers.AutoCAD;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;

namespace Vellara
{
    public class Extension : IExtensionApplication
    {
        #region Constants

        /// <summary>
        /// Abbreviated vellara reference to the application
        /// </summary>
        public const string RDS = "FERR";

        #endregion

        #region Fields

        private static AddInProperties addInProperties;
        private static Messages messages;
        private static XData xData;
        private static TraceSwitch traceSwitch;
        /// <summary>
        /// Set after the overrule is added and cleared after it is removed, so repeated install or
        /// remove calls do nothing.
        /// </summary>
        private static bool overrulesAdded;

        #endregion

        #region Properties

        public static IHostApplicationServicesWrapper HostApplicationServices { get; } = new HostApplicationServicesWrapper();

        public static AddInProperties AddInProperties
        {
            // Built from the executing assembly on first access and reused afterwards.
            get { return addInProperties ?? (addInProperties = new AddInProperties(System.Reflection.Assembly.GetExecutingAssembly())); }
        }

        public static IMessenger Messenger { get; } = new MessageBoxMessenger();

        public static Messages Messages
        {
            get
            {
                // The title is computed on every access but used only when the cache is empty, so
                // the evaluation suffix reflects the licence state at the first access.
                var windowTitle = AddInProperties.Name;
                if (CopyLock.IsEvaluationPeriod)
                    windowTitle += " - Période d'évaluation";
                return messages ?? (messages = new Messages { WindowTitle = windowTitle });
            }
        }

        public static TraceSwitch TraceSwitch
        {
            get
            {
                // Named after the add-in, so its level comes from the matching switch entry in the
                // application configuration.
                return traceSwitch ?? (traceSwitch = new TraceSwitch(AddInProperties.Name, AddInProperties.Description));
            }
        }

        /// <summary>
        /// Read and write AutoCAD xdata.
        /// </summary>
        public static XData XData
        {
            get { return xData ?? (xData = new XData()); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the first Idle event after load, when the main window can host modal dialogs.
        /// With no stored authorization code it offers registration; with zero days left it asks
        /// for a new code; otherwise, at five days or fewer, it shows a countdown.
        /// </summary>
        private static void ApplicationIdle(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(CopyLock.AuthorizationCode))
                {
                    using (var registerForm = new RegisterForm(AddInProperties.Name, UserSettingsManager.Instance.Settings.RegisterUrl,
                                                               CopyLock.AuthorizationCodeRegistryKey, CopyLock.MasterKey))
                    {
                        registerForm.AuthCodeMask = ">AAAA AAAA AAAA AAAA AAAA AAAA AAAA AA";
                        registerForm.LogoSizeMode = PictureBoxSizeMode.Normal;
                        registerForm.Message = string.Format(DrawingStrings.Welcome, AddInProperties.Name);
                        registerForm.ProductLogo = Resources.VellaraLogo;
                        registerForm.ShowLaterButton = true;
                        Application.ShowModalDialog(Application.MainWindow.Handle, registerForm, false);
                    }
                }
                else if (CopyLock.NumberOfRemainingDays == 0)
                {
                    using (var authCodeForm = new AuthCodeForm(AddInProperties.Name,
                                                               UserSettingsManager.Instance.Settings.RentUrl,
                                                               CopyLock.AuthorizationCodeRegistryKey,
                                                               CopyLock.MasterKey))
                    {
                        authCodeForm.AuthCodeMask = ">AAAA AAAA AAAA AAAA AAAA AAAA AAAA AA";
                        authCodeForm.LogoSizeMode = PictureBoxSizeMode.Normal;
                        authCodeForm.ProductLogo = Resources.VellaraLogo;
                        authCodeForm.Message = DrawingStrings.AuthCodeExpiredGotoWebSite;

                        // Only an OK result reloads the code, so cancelling leaves the expired
                        // state unchanged.
                        if (Application.ShowModalDialog(Application.MainWindow.Handle, authCodeForm, false) == DialogResult.OK)
                            CopyLock.ReloadAuthCode();
                    }
                }
                else if (CopyLock.NumberOfRemainingDays <= 5)
                {
                    using (var countdownForm = new CountdownForm())
                    {
                        countdownForm.DaysRemaining = CopyLock.NumberOfRemainingDays;
                        Application.ShowModalDialog(Application.MainWindow.Handle, countdownForm, false);
                    }
                }
            }
            finally
            {
                // Unsubscribing in finally makes the checks run once even if a dialog throws;
                // without it they would repeat on every idle.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= ApplicationIdle;
            }
        }

        /// <summary>
        /// Perform application-specific initialization, which shouldn't normally include any significant UI work.
        /// </summary>
        public void Initialize()
        {
            try
            {
                AddInProperties.ShowStartupMessage();
                // A non-empty result describes configuration errors. It is wrapped in a
                // UserErrorException so that the first catch shows it with instructions naming the
                // settings file, instead of the generic load error.
                var message = UserSettingsManager.Instance.Settings.Validate();
                if (!string.IsNullOrEmpty(message))
                {
                    var userErrorException = new UserErrorException(string.Format(Resources.ThereIsAProblemInTheConfigurationFile, message))
                    {
                        Instructions = string.Format(Resources.PleaseCorrectTheErrorsIn, UserSettingsManager.SettingsFilePath)
                    };
                    throw userErrorException;
                }
                
                Directory.CreateDirectory(AddInProperties.DataDirectory);
                // Throwing here goes to the generic catch before any event is wired or the Idle
                // handler is added.
                if (Application.DocumentManager.MdiActiveDocument == null)
                    throw new NullMemberException("MdiActiveDocument");
                var editor = Application.DocumentManager.MdiActiveDocument.Editor;

                var documentManager = Application.DocumentManager;
                documentManager.DocumentBecameCurrent += EventManager.DocumentBecameCurrent;
                documentManager.DocumentCreated       += EventManager.DocumentCreated;
                documentManager.DocumentToBeDestroyed += EventManager.DocumentToBeDestroyed;
                documentManager.DocumentDestroyed     += EventManager.DocumentDestroyed;
                Application.DisplayingOptionDialog    += OptionsTab.Application_DisplayingOptionDialog;

                if (CopyLock.IsEvaluationPeriod)
                {
                    // The start date is printed only when a first-use date is recorded.
                    if (CopyLock.FirstUseDate != null)
                        editor.WriteMessage("\n" + DrawingStrings.EvaluationPeriodWithStartDate, CopyLock.FirstUseDate.Value.ToShortDateString());
                    else
                        editor.WriteMessage("\n" + DrawingStrings.EvaluationPeriod);
                }

                // For example, 12 remaining days prints the expire-in text with 12, while zero or
                // a negative count prints the expired text.
                if (CopyLock.NumberOfRemainingDays > 0)
                    editor.WriteMessage(string.Format("\n" + DrawingStrings.AuthCodeExpireIn + "\n", CopyLock.NumberOfRemainingDays));
                else
                    editor.WriteMessage("\n" + DrawingStrings.AuthCodeExpired );

                // The dialogs wait for Idle because this runs while the add-in is loading.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += ApplicationIdle;
                Initialize(ApplicationWrapper.Instance);
            }
            catch (UserErrorException ex)
            {
                MessageBoxMessenger.Instance.ShowUserErrorException(ex);
            }
            catch (Exception ex)
            {
                MessageBoxMessenger.Instance.Error(string.Format("{0} {1}\n\n{2}", DrawingStrings.LoadingComplementError,
                                                                 AddInProperties.Name, ex));
            }
        }

        /// <summary>
        /// Takes a wrapper so the document already open at load gets the same handlers and state
        /// matching that the document-manager events give to later documents.
        /// </summary>
        public void Initialize(IApplicationWrapper application)
        {
            if (application == null)
                throw new ArgumentNullException("application");
            if (application.DocumentManager.MdiActiveDocument != null)
            {
                EventManager.InstallOrRemoveEventsHandlers(application.DocumentManager.MdiActiveDocument, true);
                // The cast requires the wrapper's active document to be a DocumentWrapper; any
                // other implementation throws InvalidCastException.
                EventManager.MatchDocument(((DocumentWrapper)application.DocumentManager.MdiActiveDocument).Document);
            }
        }

        /// <summary>
        /// Perform application-specific termination. It may not be safe to do anything with the Editor, etc.
        /// at this point.
        /// </summary>
        public void Terminate()
        {
            try
            {
                // Failures are only traced, so unloading continues.
                InstallOrRemoveOverrules(false, ApplicationWrapper.Instance);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
            }
        }

        public static void InstallOrRemoveOverrules(Boolean install, IApplicationWrapper application)
        {
            if (application == null)
                throw new ArgumentNullException("application");

            IRXClassWrapper rxClass = application.RXObject.GetClass(typeof(Polyline));
            // Installs only when the flag shows nothing has been added, and removes only when
            // something has.
            if (install && !overrulesAdded)
            {
                if (application.DocumentManager.MdiActiveDocument == null)
                    throw new NullMemberException("MdiActiveDocument");
                IDatabaseWrapper database = application.DocumentManager.MdiActiveDocument.Database;

                // XData.IsRegistered reads the regapp table through the top transaction and throws
                // when none is active, so this transaction must be open.
                using (ITransactionWrapper transaction = database.TransactionManager.StartTransaction())
                {
                    if (!XData.IsRegistered(database))
                    {
                        // Registration and setting the drawing revision to 3 happen only for
                        // drawings not yet registered.
                        database.RegisterXDataApp();

                        DrawingSystemVars drawingSystemVars = new DrawingSystemVars(database, RDS, AddInProperties.Name);
                        drawingSystemVars.SetDabaseRevision(3);
                    }

                    // Committing keeps the registration; disposing without a commit would roll it
                    // back.
                    transaction.Commit();
                }

                application.AddOverrule(rxClass, ApplicationWrapper.Instance.DrawOverrule, false);
                // The filter name equals XData.APP_NAME, so only polylines carrying that
                // application's xdata are drawn by the overrule.
                application.DrawOverrule.SetXDataFilter("VELLARA");
                overrulesAdded = true;
            }
            else if (!install && overrulesAdded)
            {
                application.RemoveOverrule(rxClass, ApplicationWrapper.Instance.DrawOverrule);
                overrulesAdded = false;
            }
        }

        /// <summary>
        /// Starts the act of overruling
        /// </summary>
        public static void StartOverrule()
        {
            // Returns early when overruling is already on, so each switch-on triggers one regen.
            if (Overrule.Overruling)
                return;
            Overrule.Overruling = true;
            if (Application.DocumentManager.MdiActiveDocument == null)
                throw new NullMemberException("MdiActiveDocument");
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;

            // Regenerating redraws existing entities so the overrule takes effect on them.
            editor.Regen();
        }

        #endregion
    }
}
