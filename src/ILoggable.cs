namespace cctv7
{
    /// <summary>
    /// A window that keeps a log the user can read.
    /// </summary>
    public interface ILoggable
    {
        void UpdateRichTextBox(string text);
    }
}
