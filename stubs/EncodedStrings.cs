/*
 * Stand-in for EncodedStrings, which reads strings that the add-in hides. It decodes nothing: it
 * returns a token made from the id alone (the id in invariant digits), so that names built from
 * different ids stay apart.
 */
using System.Globalization;

public static class EncodedStrings
{
    public static string Decode(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
