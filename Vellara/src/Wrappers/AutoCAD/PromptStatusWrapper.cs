namespace Vellara
{
    /// <summary>
    /// Status of a prompt, with the values of AutoCAD's PromptStatus, so that a result wrapper casts it.
    /// </summary>
    public enum PromptStatusWrapper
    {
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100
    }
}
