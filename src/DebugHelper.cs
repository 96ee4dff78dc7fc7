/*
 * Trace has an empty body and is DEBUG-conditional, so its calls do nothing.
 */
using System.Diagnostics;

internal sealed class DebugHelper
{
  public DebugHelper()
  {
  }

  [Conditional("DEBUG")]
  public static void Trace(string message)
  {
  }
}
