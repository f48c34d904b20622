namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// DialogResult values that can be returned from a dialog box
    /// </summary>
    public enum DialogResult
    {
        /// <summary>
        /// Dialog result from a message box ok button click
        /// </summary>
        Ok,

        /// <summary>
        /// Dialog result from a message box cancel button click
        /// </summary>
        Cancel,

        /// <summary>
        /// Dialog result from a message box abort button click
        /// </summary>
        Abort,

        /// <summary>
        /// Dialog result from a message box retry button click
        /// </summary>
        Retry,

        /// <summary>
        /// Dialog result from a message box ignore button click
        /// </summary>
        Ignore,

        /// <summary>
        /// Dialog result from a message box yes button click
        /// </summary>
        Yes,

        /// <summary>
        /// Dialog result from a message box no button click
        /// </summary>
        No,

        /// <summary>
        /// Dialog result from a message box try again button click
        /// </summary>
        TryAgain,

        /// <summary>
        /// Dialog result from a message box continue button click
        /// </summary>
        Continue,

        /// <summary>
        /// unknown result from a message box
        /// </summary>
        Unknown
    }
}
