namespace MyKomponents
{
    /// <summary>
    /// Defines different icons for the Messagebox
    /// </summary>
    public enum MyMessageBoxIcon
    {
        None = 0,
        Hand = 1,
        Error = 2,
        Stop = 3,
        Question = 4,
        Exclamation = 5,
        Warning = 6,
        Asterisk = 7,
        Information = 8

    };
    /// <summary>
    /// Defines different button combinations for the Messagebox
    /// </summary>
    public enum MyMessageBoxButtons
    {
        /// <summary>
        /// A value with no matching case creates no buttons.
        /// </summary>
        OK=0,
        OKCancel=1,
        AbbrechenÜberschreibenResume=2,
        JaNeinCancel=3,
        JaNein=4,
        ÜberschreibenCancel=5
    }
    /// <summary>
    /// Defines different return values for the Messagebox
    /// </summary>
    public enum MyMessageBoxResult : uint
    {
        /// <summary>
        /// Values must stay equal to the DialogResult numbers assigned to the buttons, since
        /// results are converted by number.
        /// </summary>
        None=0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Überschreiben = 4,
        Resume = 5,
        Ja = 6,
        Nein = 7
    }
}
