/*
 * Drives the screen where a user creates or cancels a signing account, exposing the account data,
 * the button mode and per-step progress as bindable properties. Run is the single button action:
 * it stops a running local server, or asks for confirmation and either starts account creation
 * through FAutenticacaoClient or cancels the stored account through SafeManager. Creation
 * continues asynchronously in the TokenReceived and ErrorReceived handlers. ClientOnTokenReceived
 * walks the steps in order (credentials, attributes, account extraction, initialize and save), and
 * any failure resets the button to Authorize and re-enables editing. Every property is a plain
 * auto-property, so each change is followed by an explicit RaisePropertyChanged call.
 */
using System;
using System.Diagnostics;
using System.Threading;
using RalnoRa.Business.EInvoicing;
using RalnoRa.Framework;
using RalnoRa.Service.FA;
using RalnoRa.Utils;

namespace RalnoRa.ViewModel
{
    /// <summary>
    /// Holds the UI state for the account workflow. Setters do not notify on their own, so any new
    /// assignment to a bound property needs a matching RaisePropertyChanged call or the view will
    /// not refresh.
    /// </summary>
    public class SafeConfigViewModel : BindableBase
    {
        /// <summary>
        /// One client instance is kept for the lifetime of the view model so that its event
        /// subscriptions and local server state persist between calls to Run and CancelRunning.
        /// </summary>
        private readonly FAutenticacaoClient _client = new FAutenticacaoClient();
        private readonly SafeManager _manager = new SafeManager();

        public SafeAccountStatus SafeAccountStatus { get; set; }
        public ButtonStatus BStatus { get; set; }

        public bool StatusLabelVisibility { get; set; }
        public bool StatusLabelActive { get; set; }

        public StepStatus OauthStepStatus { get; set; }
        public StepStatus VerifyCreationStepStatus { get; set; }
        public StepStatus ObtainSafeAccountStepStatus { get; set; }
        public StepStatus ObtainCertificatesStepStatus { get; set; }
        public StepStatus SuccessStepStatus { get; set; }

        public string SafeAccountEmail { get; set; }
        public int SafeAccountSignatureLimit { get; set; }
        public DateTime SafeAccountExpirationDate { get; set; }
        /// <summary>
        /// When a debugger is attached, a fixed VAT string is used instead of the licence's client
        /// VAT. The value is computed on every read.
        /// </summary>
        public string SafeAccountVat => Debugger.IsAttached ? "999999990" : XDLicence.ClientVat;

        /// <summary>
        /// True only while the user may edit the email and signature limit, which is whenever the
        /// button offers Authorize.
        /// </summary>
        public bool CanEditAccountInfo { get; set; }
        private bool _safeInitializing;


        /// <summary>
        /// Loads the stored account state into the view. For example, NoAccount or AccountExpired
        /// gives an Authorize button with editable fields and a visible status label. Valid gives a
        /// Cancel button, locked fields and a hidden label.
        /// </summary>
        public void InitializeWindow()
        {
            SafeAccountStatus = _manager.ValidateAccount();

            if (SafeAccountStatus == SafeAccountStatus.NoAccount ||
                SafeAccountStatus == SafeAccountStatus.AccountExpired)
            {
                BStatus = ButtonStatus.Authorize;
                CanEditAccountInfo = true;
            }
            else
            {
                BStatus = ButtonStatus.Cancel;
                CanEditAccountInfo = false;
            }

            RaisePropertyChanged(nameof(BStatus));
            RaisePropertyChanged(nameof(CanEditAccountInfo));

            SafeAccountEmail = _manager.GetAccountEmail();
            RaisePropertyChanged(nameof(SafeAccountEmail));

            SafeAccountExpirationDate = _manager.GetAccountExpirationDate();
            RaisePropertyChanged(nameof(SafeAccountExpirationDate));

            SafeAccountSignatureLimit = _manager.GetAccountSignatureLimit();
            RaisePropertyChanged(nameof(SafeAccountSignatureLimit));

            // Any status other than Valid, including AccountExpired, keeps the status label
            // visible.
            StatusLabelVisibility = SafeAccountStatus != SafeAccountStatus.Valid;
            RaisePropertyChanged(nameof(StatusLabelVisibility));
        }

        /// <summary>
        /// The button handler, with four outcomes chosen in order: stop a running local server,
        /// reset if initialization is in progress, start creation when no valid account exists, or
        /// cancel the existing account.
        /// </summary>
        public void Run()
        {
            // A second click while the client's server is running acts as an abort and returns the
            // UI to its ready state.
            if (_client.IsRunning())
            {
                _client.StopLocalServer();
                BStatus = ButtonStatus.Authorize;
                RaisePropertyChanged(nameof(BStatus));
                CanEditAccountInfo = true;
                RaisePropertyChanged(nameof(CanEditAccountInfo));
                return;
            }

            if (_safeInitializing)
            {
                BStatus = ButtonStatus.Authorize;
                RaisePropertyChanged(nameof(BStatus));
                CanEditAccountInfo = true;
                RaisePropertyChanged(nameof(CanEditAccountInfo));
                return;
            }

            // The account is re-validated here rather than trusting SafeAccountStatus, so the
            // branch reflects the stored state at click time.
            if (_manager.ValidateAccount() != SafeAccountStatus.Valid)
            {
                // Handlers are detached before being attached again below, so repeated clicks
                // never leave duplicate subscriptions. If the user answers No, no handlers remain
                // attached.
                _client.ErrorReceived -= ClientOnErrorReceived;
                _client.TokenReceived -= ClientOnTokenReceived;

                var result = MessageDispatcher.Show(
                    "A utilização do serviço SAFE permite a assinatura qualificada de documentos. Ao prosseguir com esta operação estará a assumir responsabilidade sobre o conteúdo dos documentos assinados, em nome da empresa associada aos seus atributos SCAP. Deseja continuar?",
                    Constant.ApplicationName, MessageButton.YesNo, MessageImage.Question, MessageResult.No);
                if (result == MessageResult.No) return;

                StatusLabelActive = true;
                RaisePropertyChanged(nameof(StatusLabelActive));

                OauthStepStatus = StepStatus.Running;
                RaisePropertyChanged(nameof(OauthStepStatus));
                try
                {
                    CanEditAccountInfo = false;
                    RaisePropertyChanged(nameof(CanEditAccountInfo));
                    BStatus = ButtonStatus.Authorizing;
                    RaisePropertyChanged(nameof(BStatus));

                    _client.ErrorReceived += ClientOnErrorReceived;
                    _client.TokenReceived += ClientOnTokenReceived;
                    // The second argument is an empty string and the fourth is null. The outcome
                    // arrives through the subscribed handlers rather than through a return value,
                    // so the UI stays in Authorizing until one of them runs.
                    _client.CreateSafeAccount(SafeAccountVat, "", SafeAccountEmail, null,
                        SafeAccountSignatureLimit);
                }
                catch (Exception e)
                {
                    // Only exceptions thrown synchronously while starting creation land here.
                    // Later failures are reported through ErrorReceived or inside the token
                    // handler.
                    MessageDispatcher.Show(e.Message, "Erro a autorizar com Autenticação.gov",
                        MessageButton.OK,
                        MessageImage.Exclamation);
                    Log.Write(e);

                    OauthStepStatus = StepStatus.Error;
                    RaisePropertyChanged(nameof(OauthStepStatus));
                    BStatus = ButtonStatus.Authorize;
                    RaisePropertyChanged(nameof(BStatus));
                    CanEditAccountInfo = true;
                    RaisePropertyChanged(nameof(CanEditAccountInfo));
                }
            }
            else
            {
                var result = MessageDispatcher.Show("Esta operação irá cancelar a sua conta no serviço SAFE. Deseja continuar?",
                    "SAFE", MessageButton.YesNo,
                    MessageImage.Question, MessageResult.No);
                // Only an explicit Yes proceeds. The dialog defaults to No.
                if (result != MessageResult.Yes) return;

                _manager.CancelAccount();
                BStatus = ButtonStatus.Authorize;
                RaisePropertyChanged(nameof(BStatus));

                // Status is re-read after cancellation so the bound value matches what the manager
                // now stores.
                SafeAccountStatus = _manager.ValidateAccount();
                RaisePropertyChanged(nameof(SafeAccountStatus));

                StatusLabelVisibility = true;
                RaisePropertyChanged(nameof(StatusLabelVisibility));

                StatusLabelActive = false;
                RaisePropertyChanged(nameof(StatusLabelActive));

                CanEditAccountInfo = true;
                RaisePropertyChanged(nameof(CanEditAccountInfo));
            }
        }

        /// <summary>
        /// Continues creation once a token arrives. Each step is marked Running, then Success or
        /// Error. On any error the method stops, resetting the button to Authorize and unlocking
        /// editing, so later steps keep their previous status.
        /// </summary>
        private async void ClientOnTokenReceived(FaToken token)
        {
            OauthStepStatus = StepStatus.Success;
            RaisePropertyChanged(nameof(OauthStepStatus));

            VerifyCreationStepStatus = StepStatus.Running;
            RaisePropertyChanged(nameof(VerifyCreationStepStatus));

            // Blocks the current thread for 15 seconds before requesting attribute manager
            // credentials.
            Thread.Sleep(15000);

            // A null result is treated as a failed authorization for this step. No exception is
            // expected from this path.
            var amCredentials = await _client.GetAttributeManagerCredentials(token.AccessToken);
            if (amCredentials == null)
            {
                MessageDispatcher.Show(
                    "Não foi possivel obter a autorização para obter atributos. Por favor tente novamente.",
                    Constant.ApplicationName,
                    MessageButton.OK, MessageImage.Exclamation);

                VerifyCreationStepStatus = StepStatus.Error;
                RaisePropertyChanged(nameof(VerifyCreationStepStatus));
                BStatus = ButtonStatus.Authorize;
                RaisePropertyChanged(nameof(BStatus));
                CanEditAccountInfo = true;
                RaisePropertyChanged(nameof(CanEditAccountInfo));
                return;
            }

            VerifyCreationStepStatus = StepStatus.Success;
            RaisePropertyChanged(nameof(VerifyCreationStepStatus));

            ObtainSafeAccountStepStatus = StepStatus.Running;
            RaisePropertyChanged(nameof(ObtainSafeAccountStepStatus));
            // Uses the token and authentication context from the credentials obtained above. A
            // null result means the requested attributes were not returned.
            var attributes = await _client.GetAttributes(amCredentials.Token, amCredentials.AuthenticationContext);
            if (attributes == null)
            {
                MessageDispatcher.Show(
                    "Alguns atributos pedidos não foram devolvidos pelo servidor. Por favor tente novamente.",
                    Constant.ApplicationName,
                    MessageButton.OK, MessageImage.Exclamation);

                ObtainSafeAccountStepStatus = StepStatus.Error;
                RaisePropertyChanged(nameof(ObtainSafeAccountStepStatus));
                BStatus = ButtonStatus.Authorize;
                RaisePropertyChanged(nameof(BStatus));
                CanEditAccountInfo = true;
                RaisePropertyChanged(nameof(CanEditAccountInfo));
                return;
            }

            // Extraction reports failure through Success and GetErrorMessage instead of throwing.
            // Its ResponseData is used only after Success is checked.
            var account = _client.ExtractSafeAccountFromAttributes(attributes);
            if (!account.Success)
            {
                MessageDispatcher.Show(account.GetErrorMessage(), Constant.ApplicationName, MessageButton.OK,
                    MessageImage.Exclamation);

                ObtainSafeAccountStepStatus = StepStatus.Error;
                RaisePropertyChanged(nameof(ObtainSafeAccountStepStatus));
                BStatus = ButtonStatus.Authorize;
                RaisePropertyChanged(nameof(BStatus));
                CanEditAccountInfo = true;
                RaisePropertyChanged(nameof(CanEditAccountInfo));
                return;
            }

            // Only the expiration date is copied back to the view. The email and signature limit
            // keep their entered values.
            SafeAccountExpirationDate = account.ResponseData.AccountExpirationDate;
            RaisePropertyChanged(nameof(SafeAccountExpirationDate));

            ObtainSafeAccountStepStatus = StepStatus.Success;
            RaisePropertyChanged(nameof(ObtainSafeAccountStepStatus));

            ObtainCertificatesStepStatus = StepStatus.Running;
            RaisePropertyChanged(nameof(ObtainCertificatesStepStatus));
            try
            {
                // This flag lets Run and CancelRunning tell that the account is being initialized
                // and saved. Both the success and error paths clear it.
                _safeInitializing = true;

                // The account must be initialized before it is saved. An exception from either
                // call goes to the catch block, where the flag is cleared before the error is
                // shown.
                _manager.InitializeAccount(account.ResponseData);
                _manager.SaveAccount();

                _safeInitializing = false;
            }
            catch (Exception e)
            {
                _safeInitializing = false;
                Log.Write(e);
                MessageDispatcher.Show("Ocorreu um erro a obter certificados da conta SAFE. Por favor tente novamente!",
                    Constant.ApplicationName,
                    MessageButton.OK, MessageImage.Exclamation);

                ObtainCertificatesStepStatus = StepStatus.Error;
                RaisePropertyChanged(nameof(ObtainCertificatesStepStatus));
                BStatus = ButtonStatus.Authorize;
                RaisePropertyChanged(nameof(BStatus));
                CanEditAccountInfo = true;
                RaisePropertyChanged(nameof(CanEditAccountInfo));
                return;
            }


            ObtainCertificatesStepStatus = StepStatus.Success;
            RaisePropertyChanged(nameof(ObtainCertificatesStepStatus));

            SuccessStepStatus = StepStatus.Success;
            RaisePropertyChanged(nameof(SuccessStepStatus));

            BStatus = ButtonStatus.Cancel;
            RaisePropertyChanged(nameof(BStatus));
            CanEditAccountInfo = false;
            RaisePropertyChanged(nameof(CanEditAccountInfo));

            // Status is re-validated after saving. If the saved account is not Valid, the method
            // returns silently, leaving the button on Cancel and the status label visible.
            SafeAccountStatus = _manager.ValidateAccount();
            RaisePropertyChanged(nameof(SafeAccountStatus));

            if (SafeAccountStatus != SafeAccountStatus.Valid)
                return;

            MessageDispatcher.Show(
                "A conta SAFE foi criada com sucesso.\nDocumentos criados para séries de faturação electrónica passam a ser assinados com base nesta conta.");

            StatusLabelVisibility = false;
            RaisePropertyChanged(nameof(StatusLabelVisibility));
        }

        /// <summary>
        /// Reports a server-side failure during the authorization step and restores the ready
        /// state. Later steps are left untouched.
        /// </summary>
        private void ClientOnErrorReceived(string error)
        {
            MessageDispatcher.Show(error, "Safe", MessageButton.OK, MessageImage.Exclamation);
            OauthStepStatus = StepStatus.Error;
            RaisePropertyChanged(nameof(OauthStepStatus));
            BStatus = ButtonStatus.Authorize;
            RaisePropertyChanged(nameof(BStatus));
            CanEditAccountInfo = true;
            RaisePropertyChanged(nameof(CanEditAccountInfo));
        }

        /// <summary>
        /// Aborts an in-progress authorization. It does nothing unless the local server is running
        /// or initialization is underway. If either holds, it stops the server and resets the
        /// button and editing state.
        /// </summary>
        public void CancelRunning()
        {
            if (!_client.IsRunning() && !_safeInitializing)
                return;

            _client.StopLocalServer();
            BStatus = ButtonStatus.Authorize;
            RaisePropertyChanged(nameof(BStatus));
            CanEditAccountInfo = true;
            RaisePropertyChanged(nameof(CanEditAccountInfo));
        }

        /// <summary>
        /// Button modes: Authorize starts creation, Authorizing is shown while waiting for the
        /// handlers, and Cancel offers account cancellation.
        /// </summary>
        public enum ButtonStatus
        {
            Authorize,
            Authorizing,
            Cancel
        }

        /// <summary>
        /// Per-step progress shown in the view. Steps not yet reached keep the default value,
        /// Error.
        /// </summary>
        public enum StepStatus
        {
            Error,
            Running,
            Success
        }
    }
}
