/*
 * Exception type with only a parameterless constructor, adding no message or data of its own.
 */
using System;

internal sealed class CacheException : Exception
{
  public CacheException()
  {
  }
}
