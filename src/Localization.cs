/*
 * Chooses which set of translated texts to read. SetCulture maps a culture to a language key and
 * swaps the shared current ResourceManager, and GetResourceString reads from it, falling back to
 * the default set. Because currentResources is static, one SetCulture call changes every lookup
 * made afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

internal static class Localization
{
  private static readonly string[] supportedLanguages = new string[30]
  {
    StringDecoder.Decode(-1945002203),
    StringDecoder.Decode(-1945002198),
    StringDecoder.Decode(-1945002189),
    StringDecoder.Decode(-1945002184),
    StringDecoder.Decode(-1945002047),
    StringDecoder.Decode(-1945002026),
    StringDecoder.Decode(-1945002017),
    StringDecoder.Decode(-1945002012),
    StringDecoder.Decode(-1945002003),
    StringDecoder.Decode(-1945001998),
    StringDecoder.Decode(-1945001989),
    StringDecoder.Decode(-1945002112),
    StringDecoder.Decode(-1945002103),
    StringDecoder.Decode(-1945002082),
    StringDecoder.Decode(-1945002073),
    StringDecoder.Decode(-1945002068),
    StringDecoder.Decode(-1945002059),
    StringDecoder.Decode(-1945002054),
    StringDecoder.Decode(-1945002941),
    StringDecoder.Decode(-1945002936),
    StringDecoder.Decode(-1945002927),
    StringDecoder.Decode(-1945002906),
    StringDecoder.Decode(-1945002897),
    StringDecoder.Decode(-1945002892),
    StringDecoder.Decode(-1945002883),
    StringDecoder.Decode(-1945003006),
    StringDecoder.Decode(-1945002997),
    StringDecoder.Decode(-1945002992),
    StringDecoder.Decode(-1945002983),
    StringDecoder.Decode(-1945002962)
  };
  private static readonly ResourceManager defaultResources = new ResourceManager(StringDecoder.Decode(-1945002953), Assembly.GetExecutingAssembly());
  /// <summary>
  /// Starts as the default set, so lookups work before SetCulture is ever called.
  /// </summary>
  private static ResourceManager currentResources = Localization.defaultResources;

  public static void SetCulture(CultureInfo culture)
  {
    // A null culture leaves the current choice unchanged.
    if (culture == null)
      return;
    string key = Localization.GetLanguageKey(culture);
    string resourceName = StringDecoder.Decode(-1945002769) + key;
    // The default key reuses the existing default manager. Any other key gets a new manager whose
    // base name is the shared prefix followed by the key.
    Localization.currentResources = key.Equals(StringDecoder.Decode(-1945002855)) ? Localization.defaultResources : new ResourceManager(resourceName, Assembly.GetExecutingAssembly());
  }

  /// <summary>
  /// When the chosen set returns null for a name, the default set is asked instead; null comes back
  /// only if both return null.
  /// </summary>
  public static string GetResourceString(string name) => Localization.currentResources.GetString(name) ?? Localization.defaultResources.GetString(name);

  private static string GetLanguageKey(CultureInfo culture)
  {
    string twoLetterIsoLanguageName = culture.TwoLetterISOLanguageName;
    // One two-letter language is split further by its Windows three-letter name into two separate
    // keys. If its Windows name matches neither, it gets the default key and is never checked
    // against supportedLanguages.
    if (twoLetterIsoLanguageName.Equals(StringDecoder.Decode(-1945002834)))
    {
      if (culture.ThreeLetterWindowsLanguageName.Equals(StringDecoder.Decode(-1945002825)))
        return StringDecoder.Decode(-1945002819);
      if (culture.ThreeLetterWindowsLanguageName.Equals(StringDecoder.Decode(-1945002688)))
        return StringDecoder.Decode(-1945002666);
    }
    else if (((ICollection<string>) Localization.supportedLanguages).Contains(twoLetterIsoLanguageName))
      return twoLetterIsoLanguageName;
    return StringDecoder.Decode(-1945002855);
  }
}
