// Stand-in for the NativeShare plug-in: Share() keeps the share (files, text) as NativeShare.LastShared.
using System.Collections.Generic;

public class NativeShare
{
    public static NativeShare LastShared { get; private set; }

    public readonly List<string> Files = new List<string>();
    public string Text { get; private set; }

    internal static void Reset() => LastShared = null;

    public NativeShare AddFile(string filePath)
    {
        Files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        // Ignores the subject, which the real plug-in passes on.
        return this;
    }

    public NativeShare SetText(string text)
    {
        Text = text;
        return this;
    }

    public void Share() => LastShared = this;
}
