/*
 * Drives a password dialog in one of three modes fixed at construction: entering a new password,
 * verifying an existing one, or changing it. The submit command reads the IDataErrorInfo Error
 * property to validate. If Error returns a message, it shows a warning and stops; otherwise it
 * runs the action for the mode. Verification hashes the old password and looks for it among the
 * caller's accepted hashes. New passwords are hashed into the shared event arguments, which go
 * back through RequestDialogResult with Result set to true. Input and change also raise
 * DestroyWindowEvent afterwards.
 */
using System;
using System.ComponentModel;

using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.ViewModel
{
    public class PasswordSelectionViewModel : BindableBase, System.ComponentModel.IDataErrorInfo
    {
        #region 私有自动字段
        private string _title;
        private string _windowTitle;
        private PasswordSelectionMode _currentMode;
        /// <summary>
        /// Shared with the caller: supplies the hash type and accepted hashes, and receives the new
        /// hash and Result.
        /// </summary>
        private PasswordSelectionEventArgs _eventArguments;
        #endregion
        #region Field
        private string _password;
        private string _passwordConfirmation;
        private string _passwordOld;

        /// <summary>
        /// Invoked only on success, after Result has been set to true.
        /// </summary>
        public EventHandler<PasswordSelectionEventArgs> RequestDialogResult;
        public EventHandler<EventArgs> RequestFocusButtonBox;


        public event EventHandler<DestroyWindowEventArgs> DestroyWindowEvent;
        #endregion
        #region Property
        public ICommand<CommandParameter> SubmitPasswordCommand { get; set; }
        /// <summary>
        /// Title stays null if the mode is none of the three handled values. The command ignores
        /// its parameter.
        /// </summary>
        public PasswordSelectionViewModel(PasswordSelectionEventArgs e)
        {
            _currentMode = e.Mode;
            _eventArguments = e;
            if (_currentMode == PasswordSelectionMode.Verify)
            {
                Title = Language.Translate(38480);
            }
            else if (_currentMode == PasswordSelectionMode.Change)
            {
                Title = Language.Translate(38481);
            }
            else if (_currentMode == PasswordSelectionMode.NewInput)
            {
                Title = Language.Translate(38482);
            }
            WindowTitle = Language.Translate(2111);

            SubmitPasswordCommand = new DelegateCommand<CommandParameter>(nameof(SubmitPasswordCommand), (obj) => SubmitPassword());
        }

        #region Method
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public string WindowTitle
        {
            get { return _windowTitle; }
            set { _windowTitle = value; }
        }
        public bool IsNewInputMode
        {
            get { return _currentMode == PasswordSelectionMode.NewInput; }
        }

        public bool IsChangeMode
        {
            get { return _currentMode == PasswordSelectionMode.Change; }
        }
        public bool IsVerifyMode
        {
            get { return _currentMode == PasswordSelectionMode.Verify; }
        }

        public bool PasswordOldSensitive
        {
            get { return !IsNewInputMode; }
        }
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        public string PasswordConfirmation
        {
            get { return _passwordConfirmation; }
            set { _passwordConfirmation = value; }
        }
        public string PasswordOld
        {
            get { return _passwordOld; }
            set { _passwordOld = value; }
        }
        /// <summary>
        /// Notifies bindings of the display and mode properties, whose setters never notify
        /// themselves. The password fields are not included.
        /// </summary>
        public void RaiseProperties()
        {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(WindowTitle));
            RaisePropertyChanged(nameof(IsNewInputMode));
            RaisePropertyChanged(nameof(IsChangeMode));
            RaisePropertyChanged(nameof(IsVerifyMode));
            RaisePropertyChanged(nameof(PasswordOldSensitive));

        }
        public void SubmitPassword()
        {
            // Error recomputes validation on every read, so its value is captured once here.
            var errorInfo = Error;

            if (!string.IsNullOrEmpty(errorInfo))
            {
                // Raised with null arguments before the warning is shown.
                RequestFocusButtonBox?.Invoke(this, null);
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning,
                                              Language.Translate(63),
                                              errorInfo);
                return;
            }

            switch (_currentMode)
            {
                case PasswordSelectionMode.NewInput:
                    Input();
                    break;
                case PasswordSelectionMode.Verify:
                    Verify();
                    break;
                case PasswordSelectionMode.Change:
                    Change();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The new Password is required in every mode and is checked before any mode-specific
        /// check.
        /// </summary>
        string GetErrorInfo()
        {
            if (string.IsNullOrEmpty(_password))
            {
                return Language.Translate(46130);
            }

            string errorInfo;
            switch (_currentMode)
            {
                case PasswordSelectionMode.NewInput:
                    errorInfo = GetErrorInfoOnNewInputPassword();
                    break;
                case PasswordSelectionMode.Change:
                    errorInfo = GetErrorInfoOnChangePassword();
                    break;
                case PasswordSelectionMode.Verify:
                    errorInfo = GetErrorInfoOnVerifyPassword();
                    break;
                default:
                    // Any mode other than the three handled ones makes reading Error throw.
                    throw new NotImplementedException();
            }
            return errorInfo;
        }
        /// <summary>
        /// An empty string means valid and any text is a message. A confirmation that differs from
        /// Password, such as "abc" against "abd", yields the mismatch message.
        /// </summary>
        string GetErrorInfoOnNewInputPassword()
        {
            if (string.IsNullOrEmpty(_passwordConfirmation))
            {
                return Language.Translate(46130) + ".";
            }

            if (_password != _passwordConfirmation)
            {
                return Language.Translate(46319) + ".";
            }

            return string.Empty;
        }
        /// <summary>
        /// Checks run in order: old-password presence, then its hash match, then the new-password
        /// checks, and the first message found is returned. For example, a correct old password
        /// with Password "a" and confirmation "b" passes the first two checks and fails on the
        /// mismatch.
        /// </summary>
        string GetErrorInfoOnChangePassword()
        {
            if (string.IsNullOrEmpty(_passwordOld))
            {
                return Language.Translate(46130) + ".";
            }
            var errorInfo = GetErrorInfoOnVerifyPassword();
            if (!string.IsNullOrEmpty(errorInfo))
            {
                return errorInfo;
            }
            var newPasswordErrorInfo = GetErrorInfoOnNewInputPassword();
            if (!string.IsNullOrEmpty(newPasswordErrorInfo))
            {
                return newPasswordErrorInfo;
            }
            return string.Empty;
        }

        string GetErrorInfoOnVerifyPassword()
        {
            // Hashes PasswordOld with the caller's hash type and accepts it if that hash appears
            // in HashedCorrectPassword.
            if (_eventArguments.HashedCorrectPassword.Contains(Hash.GetHash(_passwordOld, _eventArguments.HashType, null)))
            {
                return string.Empty;
            }

            return Language.Translate(38484);
        }
        private void Input()
        {
            // Response code passed to DestroyWindowEvent handlers.
            const int destroyWindowResponseResult = -5;
            // Only the hash is written back to the caller; the plain text stays in this view
            // model.
            _eventArguments.HashedNewPassword = Hash.GetHash(_password, _eventArguments.HashType, null);
            InvokeSucess();

            DestroyWindowEvent?.Invoke(this, new DestroyWindowEventArgs(destroyWindowResponseResult));
        }

        private void Change()
        {
            // Once validation has accepted the old password, Change stores the new one exactly as
            // NewInput does.
            Input();
        }
        private void Verify()
        {
            // Verify reports success but does not raise DestroyWindowEvent.
            InvokeSucess();
        }
        private void InvokeSucess()
        {
            // Result is set before the invocation so handlers read it as true.
            _eventArguments.Result = true;
            RequestDialogResult?.Invoke(this, _eventArguments);
        }
        #endregion

        public string Error
        {
            get { return GetErrorInfo(); }
        }

        public string this[string columnName]
        {
            // No per-property errors are reported; all validation goes through Error.
            get { return string.Empty; }
        }
        #endregion
        #region DestroyWindowEventArgs
        /// <summary>
        /// Carries the integer response type to DestroyWindowEvent handlers.
        /// </summary>
        public class DestroyWindowEventArgs : EventArgs
        {
            public readonly int ResponseType;
            public DestroyWindowEventArgs(int responseType)
            {
                ResponseType = responseType;
            }
        }
        #endregion
    }
}
