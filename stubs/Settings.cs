// Stand-in support: the settings the stand-ins read in place of a device (see README's table).
// They come from a key=value file, from Set calls by whoever drives the program, and can be
// changed while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Stubs
{
    public static class Settings
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static string Get(string key, string fallback = null)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var v) ? v : fallback;
            }
        }

        public static float GetFloat(string key, float fallback)
        {
            var v = Get(key);
            return v == null ? fallback : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key, int fallback)
        {
            var v = Get(key);
            return v == null ? fallback : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static bool GetBool(string key, bool fallback)
        {
            var v = Get(key);
            return v == null ? fallback : bool.Parse(v);
        }

        public static void Set(string key, string value)
        {
            lock (values)
            {
                if (value == null) values.Remove(key); else values[key] = value;
            }
        }

        public static void Clear()
        {
            lock (values) values.Clear();
        }

        /// <summary>Reads "key = value" lines; '#' starts a comment; relative paths stay as written.</summary>
        public static void Load(string file)
        {
            foreach (var raw in File.ReadAllLines(file))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                Set(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }
    }
}
