/*
 * Keeps one process-wide list of token/value pairs and substitutes the values into text.
 * SetReplacement adds a pair or overwrites one, and GetReplacement reads a value, registering an
 * empty entry for a token it does not know. Localize runs Replace and then string.Format when
 * arguments are given. The list is shared static state, and Dispose empties it.
 */
using System;
using System.Collections.Generic;

namespace TORSATRA.Framework.SDK.Localization
    {
    static class Localizer
        {
        #region Internal Methods

        internal static void Dispose()
            {
            replacements.Clear();
            }

        internal static void SetReplacement(string token, string value)
            {
            // Find matches tokens exactly with a linear scan, so entries added through this method
            // stay unique per token.
            Replacement r = Find(token);

            if (null == r)
                {
                r = new Replacement(token, value);
                replacements.Add(r);
                }
            else
                {
                r.Value = value;
                }
            }

        private static Replacement Find(string token)
            {
            foreach (Replacement r in replacements)
                if (r.Token == token)
                    return r;
            return null;
            }

        internal static string GetReplacement(string token)
            {
            Replacement r = Find(token);
            if (null == r)
                {
                // An unknown token is stored with an empty value. Later calls then find it, and
                // Replace removes that token from text.
                r = new Replacement(token, string.Empty);
                replacements.Add(r);
                return string.Empty;
                }
            return r.Value;
            }

        internal static string Replace(string text)
            {
            // Substitution is skipped unless the text contains a '|'. Tokens are replaced in list
            // order, so a value that contains a token stored later in the list is expanded too.
            if (text.Contains("|"))
                foreach (Replacement r in replacements)
                    text = text.Replace(r.Token, r.Value);

            return text;
            }

        internal static string Localize(string text, params object[] args)
            {
            text = Replace(text);

            // With no arguments the text is returned unformatted, so braces in it are left alone
            // instead of being read as placeholders.
            if (0 < args.Length)
                return string.Format(text, args);

            return text;
            }

        #endregion

        #region Internal Attributes

        /// <summary>
        /// Returns the shared list itself, so any change a caller makes affects every later lookup
        /// and replacement.
        /// </summary>
        internal static List<Replacement> Replacements
            {
            get
                {
                return replacements;
                }
            }

        #endregion

        #region Internal Classes

        internal class Replacement
            {
            #region Private Fields

            private string token = string.Empty;
            private string value = string.Empty;

            #endregion

            internal Replacement(string token, string value)
                {
                this.token = token;
                this.value = value;
                }

            internal string Token
                {
                get
                    {
                    return token;
                    }
                }

            internal string Value
                {
                get
                    {
                    return value;
                    }
                set
                    {
                    this.value = value;
                    }
                }
            }

        #endregion

        #region Private Fields

        private static List<Replacement> replacements = new List<Replacement>();

        #endregion
        }
    }
