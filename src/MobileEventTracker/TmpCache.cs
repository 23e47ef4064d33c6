/*
 * Holds values keyed by an integer offset until Flush writes each one to CachedPlayerPrefs and
 * then empties the dictionary. Only bool, int, string, long and float values are written; null
 * values and values of other types are discarded by the clear.
 */
using System.Collections.Generic;

namespace MobileEventTracker 
{
	public static class TmpCache
	{
		public static readonly Dictionary<int, object> Cache = new Dictionary<int, object>();
				
				public static void Flush()
				{
						foreach (var entry in Cache) {
								var type = entry.Value != null ? entry.Value.GetType() : null;
								// The stored "lastEventIndex" is added to the entry key, so key 2
								// with lastEventIndex 10 is written as "event_12".
								var key = "event_" + (entry.Key + CachedPlayerPrefs.GetInt ("lastEventIndex"));
								
								if (type == typeof(bool)) {
										CachedPlayerPrefs.SetBool (key, (bool)entry.Value);
								} else if (type == typeof(int)) {
										CachedPlayerPrefs.SetInt (key, (int)entry.Value);
								} else if (type == typeof(string)) {
										CachedPlayerPrefs.SetString (key, (string)entry.Value);
								} else if (type == typeof(long)) {
										CachedPlayerPrefs.SetLong (key, (long)entry.Value);
								} else if (type == typeof(float)) {
										CachedPlayerPrefs.SetFloat (key, (float)entry.Value);
								}
						}
						
						Cache.Clear();
				}
	}
}
