public delegate void DialogHandler(DialogResult result);

// Dialogs answer Positive, Negative or Cancel; the other names are what some callers test for the same answers.
public enum DialogResult
{
    Cancel,
    Positive,
    Negative,
    Ok = Positive,
    OK = Positive,
    Okay = Positive,
    Yes = Positive
}
