// Stands in for the NativeShare plugin (global class NativeShare): nothing is shown to the user; Share()
// keeps what was shared in NativeShare.LastShared so a test can read it, and logs it.
using System.Collections.Generic;

public class NativeShare
{
    public class SharedContent
    {
        public string Title, Subject, Text;
        public List<string> Files = new List<string>();
        public List<string> MimeTypes = new List<string>();
    }

    // What the last Share() call shared; null before any.
    public static SharedContent LastShared { get; private set; }

    string title = string.Empty, subject = string.Empty, text = string.Empty;
    readonly List<string> files = new List<string>();
    readonly List<string> mimes = new List<string>();

    public NativeShare SetTitle(string title) { this.title = title ?? string.Empty; return this; }
    public NativeShare SetSubject(string subject) { this.subject = subject ?? string.Empty; return this; }
    public NativeShare SetText(string text) { this.text = text ?? string.Empty; return this; }

    public NativeShare AddFile(string filePath, string mime = null)
    {
        if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
        {
            files.Add(filePath);
            mimes.Add(mime ?? string.Empty);
        }
        return this;
    }

    public void Share()
    {
        if (files.Count == 0 && subject.Length == 0 && text.Length == 0)
        {
            UnityEngine.Debug.LogWarning("Share Error: attempting to share nothing!");
            return;
        }
        SharedContent c = new SharedContent { Title = title, Subject = subject, Text = text };
        c.Files.AddRange(files);
        c.MimeTypes.AddRange(mimes);
        LastShared = c;
        UnityEngine.Debug.Log("NativeShare: " + (subject.Length > 0 ? subject : title) + (files.Count > 0 ? " with " + string.Join(", ", System.Linq.Enumerable.Select(files, System.IO.Path.GetFileName)) : string.Empty));
    }
}
