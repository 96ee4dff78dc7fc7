/*
 * Shows a modal message box titled Meeting and returns the clicked button.
 */
using System.Windows.Forms;

internal static class MessageDialog
{
    public static DialogResult Show(string inText, MessageBoxButtons inButtons)
    {
        return MessageBox.Show(inText, "Meeting", inButtons);
    }
}
