using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Outcome of an operation: Success plus the error messages collected on the way. Appending
    /// an error makes it unsuccessful.
    /// </summary>
    public partial class FunctionResponse
    {
        private readonly List<string> _errorList = new List<string>();

        public FunctionResponse()
        {
        }

        public FunctionResponse(bool success)
        {
            Success = success;
        }

        public bool Success { get; set; }

        /// <summary>
        /// True when the caller may show the errors to the user as they are.
        /// </summary>
        public bool CanShowErrorMessage { get; set; }

        public List<string> ErrorList
        {
            get { return _errorList; }
        }

        public void AppendError(string error)
        {
            Success = false;
            if (!string.IsNullOrEmpty(error))
            {
                _errorList.Add(error);
            }
        }

        public void AppendError(IEnumerable<string> errors)
        {
            Success = false;
            if (errors != null)
            {
                _errorList.AddRange(errors.Where(e => !string.IsNullOrEmpty(e)));
            }
        }

        public void AppendError(Exception ex)
        {
            AppendError(ex == null ? null : ex.Message);
        }

        /// <summary>
        /// Takes the other response's errors; the result is successful only if both are.
        /// </summary>
        public void Merge(FunctionResponse other)
        {
            if (other == null)
            {
                return;
            }
            _errorList.AddRange(other.ErrorList);
            Success = Success && other.Success;
            CanShowErrorMessage = CanShowErrorMessage || other.CanShowErrorMessage;
        }

        /// <summary>
        /// The errors, one a line.
        /// </summary>
        public virtual string GetErrorMessage()
        {
            return string.Join(Environment.NewLine, _errorList);
        }
    }

    /// <summary>
    /// A response that also carries the operation's result.
    /// </summary>
    public class FunctionResponse<T> : FunctionResponse
    {
        public FunctionResponse()
        {
        }

        public FunctionResponse(bool success) : base(success)
        {
        }

        public T ResponseData { get; set; }
    }
}
