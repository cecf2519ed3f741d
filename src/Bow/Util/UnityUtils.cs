using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

namespace Bow.Util
{
    /// <summary>
    /// Small helpers for text files, strings, the call stack and screen positions.
    /// </summary>
    public static class UnityUtils
    {
        #region 主体功能
        /// <summary>
        /// Reads "key|value" lines (files.txt, versions.txt) into a dictionary. Blank lines and
        /// lines without '|' are skipped; keys and values are trimmed; a later key wins.
        /// </summary>
        public static Dictionary<string, string> AnalyzeTxt(string text)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
            {
                return dic;
            }
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                int index = lines[i].IndexOf('|');
                if (index < 0)
                {
                    continue;
                }
                dic[lines[i].Substring(0, index).Trim()] = lines[i].Substring(index + 1).Trim();
            }
            return dic;
        }

        /// <summary>
        /// The text of a local file, or an empty string when it does not exist.
        /// </summary>
        public static string ReadLocalTxt(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            return File.ReadAllText(path);
        }

        /// <summary>
        /// The first length characters of str (all of it when shorter; empty for null).
        /// </summary>
        public static string SubstringByLength(string str, int length)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            return str.Length <= length ? str : str.Substring(0, length);
        }

        /// <summary>
        /// The methods that led to the caller, nearest first, as "Type.Method &lt;- Type.Method".
        /// </summary>
        public static string GetStackTraceModelName()
        {
            StackFrame[] frames = new StackTrace(1, false).GetFrames();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < frames.Length; i++)
            {
                System.Reflection.MethodBase method = frames[i].GetMethod();
                if (method == null)
                {
                    continue;
                }
                if (sb.Length > 0)
                {
                    sb.Append(" <- ");
                }
                sb.Append(method.DeclaringType == null ? string.Empty : method.DeclaringType.Name + ".").Append(method.Name);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turns a battle world position into the UI's world position at the same screen point
        /// (through the game camera, then the UI root's camera), on the UI plane (z = 0).
        /// </summary>
        public static Vector3 WorldPosToNGUIPos(this Vector3 worldPos)
        {
            Vector3 screenPos = AppConfig.GameCamera.GetComponent<Camera>().WorldToScreenPoint(worldPos);
            Vector3 uiPos = AppConfig.UIRoot.GetComponentInChildren<Camera>().ScreenToWorldPoint(screenPos);
            uiPos.z = 0f;
            return uiPos;
        }
        #endregion
    }
}
