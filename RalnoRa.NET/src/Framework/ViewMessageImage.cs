namespace RalnoRa.Framework
{
    public enum ViewMessageImage
    {
        /// <summary>
        /// Information is zero and is the default.
        /// </summary>
        Information = 0,
        Warning = 1,
        Critical = 2,
        Question = 3,
        Success = 4,
        /// <summary>
        /// Other names used by the report library.
        /// </summary>
        Info = Information,
        Error = Critical,
        Ok = Success,
    }
}
