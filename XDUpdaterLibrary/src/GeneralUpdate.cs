namespace XDUpdaterLibrary
{
    /// <summary>
    /// One step of an update as reported to the client: the 1-based number of the step and the file it downloads.
    /// </summary>
    public class GeneralUpdate
    {
        public int CurrentUpdateOperationStep { get; set; }

        public string CurrentUpdateOperation { get; set; }
    }
}
