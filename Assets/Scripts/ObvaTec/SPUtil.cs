using UnityEngine;
using System;

namespace ObvaTec
{
    /// <summary>
    /// Shared helpers: unix-time arithmetic and time texts, named colours, number texts and
    /// hierarchy walks (children, layers, shader properties).
    /// Times are unix seconds in UTC, the form the server sends them in.
    /// </summary>
    public static class SPUtil
    {
        static readonly DateTime kUnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #region time

        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Local)
            {
                dateTime = dateTime.ToUniversalTime();
            }

            return (dateTime - kUnixEpoch).TotalSeconds;
        }

        static double GetCurrentTime()
        {
            return DateTimeToUnixTimestamp(DateTime.UtcNow);
        }

        /// <summary>
        /// Seconds left until the given unix time; negative once it has passed.
        /// </summary>
        public static double GetRemainSeconds(double unixTime)
        {
            return unixTime - GetCurrentTime();
        }

        /// <summary>
        /// Seconds gone since the given unix time.
        /// </summary>
        public static double GetPassedSeconds(double unixTime)
        {
            return GetCurrentTime() - unixTime;
        }

        /// <summary>
        /// The unix time the given number of seconds from now, e.g. the end of a cool time.
        /// </summary>
        public static double GetAddCurrentTime(int seconds)
        {
            return GetCurrentTime() + seconds;
        }

        /// <summary>
        /// An end time that never comes: the last second an int unix time can hold.
        /// </summary>
        public static int MakeForeverTime()
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Local date and time of a unix time, e.g. "2024-03-01 14:05".
        /// </summary>
        public static string GetDateTimeString(double unixTime)
        {
            return kUnixEpoch.AddSeconds(unixTime).ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// A count-down text: "mm:ss", or "hh:mm:ss" from one hour on. Past times show 00:00.
        /// </summary>
        public static string GetTimeString(double seconds)
        {
            int total = (seconds > 0) ? (int)seconds : 0;
            int hour = total / 3600;
            int min = (total % 3600) / 60;
            int sec = total % 60;

            if (hour > 0)
            {
                return string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
            }

            return string.Format("{0:D2}:{1:D2}", min, sec);
        }

        /// <summary>
        /// A duration in its two largest units: "2d 5h", "5h 30m", "30m 10s" or "10s".
        /// </summary>
        public static string GetTimeStringForDate(double seconds)
        {
            int total = (seconds > 0) ? (int)seconds : 0;
            int day = total / 86400;
            int hour = (total % 86400) / 3600;
            int min = (total % 3600) / 60;
            int sec = total % 60;

            if (day > 0)
            {
                return string.Format("{0}d {1}h", day, hour);
            }
            if (hour > 0)
            {
                return string.Format("{0}h {1}m", hour, min);
            }
            if (min > 0)
            {
                return string.Format("{0}m {1}s", min, sec);
            }

            return string.Format("{0}s", sec);
        }

        #endregion

        #region text

        /// <summary>
        /// An amount with group separators, e.g. 1234567 gives "1,234,567".
        /// </summary>
        public static string MakeCurrecyText(int amount)
        {
            return string.Format("{0:n0}", amount);
        }

        public static string MakeStatText(int stat)
        {
            return string.Format("{0:n0}", stat);
        }

        #endregion

        #region color

        /// <summary>
        /// A colour from 0-255 channel values (red, green, blue, alpha).
        /// </summary>
        public static Color NewHSV(float r, float g, float b, float a)
        {
            return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
        }

        /// <summary>
        /// A colour by name, as the data tables and dialogs write them ("red", "gold", "sienna",
        /// ...), or an html code "#RRGGBB" / "#RRGGBBAA". "half" before a name gives its pale
        /// tone (half way to white), used for chat and dimmed texts. An unknown name is white.
        /// </summary>
        public static Color GetColorFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Color.white;
            }

            string key = name.Trim().ToLower();
            if (key.StartsWith("#"))
            {
                return GetColorFromHtml(key);
            }
            if (key.StartsWith("half"))
            {
                Color color = GetColorFromName(key.Substring(4));
                return new Color((color.r + 1.0f) * 0.5f, (color.g + 1.0f) * 0.5f, (color.b + 1.0f) * 0.5f, color.a);
            }

            switch (key)
            {
                case "white":   return Color.white;
                case "black":   return Color.black;
                case "red":     return Color.red;
                case "green":   return Color.green;
                case "blue":    return Color.blue;
                case "yellow":  return Color.yellow;
                case "cyan":    return Color.cyan;
                case "magenta": return Color.magenta;
                case "gray":
                case "grey":    return Color.gray;
                case "clear":   return Color.clear;
                case "orange":  return NewHSV(255, 165, 0, 255);
                case "purple":  return NewHSV(160, 32, 240, 255);
                case "gold":    return NewHSV(255, 215, 0, 255);
                case "sienna":  return NewHSV(160, 82, 45, 255);
                case "brown":   return NewHSV(165, 42, 42, 255);
                case "pink":    return NewHSV(255, 192, 203, 255);
                case "skyblue": return NewHSV(135, 206, 235, 255);
                case "silver":  return NewHSV(192, 192, 192, 255);
                case "bright":  return NewHSV(200, 200, 200, 255);
            }

            return Color.white;
        }

        /// <summary>
        /// The same colour as a panel background: half as bright and half transparent, so the
        /// text over it stays readable.
        /// </summary>
        public static Color GetColorFromNameForBG(string name)
        {
            Color color = GetColorFromName(name);
            return new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f, 0.5f);
        }

        static Color GetColorFromHtml(string html)
        {
            string hex = html.Substring(1);
            if (hex.Length != 6 && hex.Length != 8)
            {
                return Color.white;
            }

            float[] channel = { 255, 255, 255, 255 };
            for (int i = 0; i < hex.Length / 2; i++)
            {
                int value;
                if (!int.TryParse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    return Color.white;
                }
                channel[i] = value;
            }

            return NewHSV(channel[0], channel[1], channel[2], channel[3]);
        }

        #endregion

        #region hierarchy

        /// <summary>
        /// The first object of that name below the parent, searched depth first through all
        /// levels; null when there is none.
        /// </summary>
        public static Transform GetChild(Transform parent, string name)
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }

                Transform found = GetChild(child, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes every child at once, so what is attached next never sits beside the old ones.
        /// </summary>
        public static void DeleteChildAll(Transform parent)
        {
            if (parent == null)
            {
                return;
            }

            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// The root object of that name, made when the scene has none.
        /// </summary>
        public static GameObject FindOrCreate(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
            {
                go = new GameObject(name);
            }

            return go;
        }

        public static void _SetLayerRecursively(int layer, Transform parent)
        {
            if (parent == null)
            {
                return;
            }

            parent.gameObject.layer = layer;
            for (int i = 0; i < parent.childCount; i++)
            {
                _SetLayerRecursively(layer, parent.GetChild(i));
            }
        }

        /// <summary>
        /// Moves only the particle effects under the object to the layer (e.g. to draw them by the
        /// UI camera); the rest keeps its layer.
        /// </summary>
        public static void _SetParticleLayer(int layer, Transform parent)
        {
            if (parent == null)
            {
                return;
            }

            ParticleSystem[] particles = parent.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem particle in particles)
            {
                particle.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// Sets a colour property on every material under the object that has it.
        /// </summary>
        public static void SetShaderPropertyColor(GameObject root, string property, Color color)
        {
            if (root == null)
            {
                return;
            }

            Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer render in renderers)
            {
                foreach (Material mat in render.materials)
                {
                    if (mat != null && mat.HasProperty(property))
                    {
                        mat.SetColor(property, color);
                    }
                }
            }
        }

        /// <summary>
        /// Bundles are built for the device, so in the editor their materials point at shaders it
        /// cannot draw; each material takes the editor's shader of the same name instead.
        /// </summary>
        public static void SetEditorShaderConvert(GameObject root)
        {
            if (root == null)
            {
                return;
            }

            Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer render in renderers)
            {
                foreach (Material mat in render.sharedMaterials)
                {
                    SetEditorShaderConvert(mat);
                }
            }
        }

        public static void SetEditorShaderConvert(Material mat)
        {
            if (mat == null || mat.shader == null)
            {
                return;
            }

            Shader shader = Shader.Find(mat.shader.name);
            if (shader != null)
            {
                mat.shader = shader;
            }
        }

        #endregion
    }
}
