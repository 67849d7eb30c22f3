using System;
using System.Collections.Generic;

namespace TORSATRA.Framework.Localization
{
	/// <summary>
	/// Replaces tokens in text with their defined replacement values.
	/// </summary>
	internal static class Localizer
	{
		#region Replacement Class
		//--------------------------------------------
		/// <summary>
		/// Represents a single replacment value.
		/// </summary>
		public class Replacement
		{
			#region Members
			/// <summary>
			/// Tokens are matched by exact, case-sensitive comparison.
			/// </summary>
			string token = string.Empty;
			string value = string.Empty;

			/// <summary>
			/// Set up a new instance of this object to 
			/// represent a single replacement.
			/// </summary>
			public Replacement (string token, string value)
			{
				this.token = token;
				this.value = value;
			}
			#endregion

			#region Properties

			/// <summary>
			/// The replacement token.
			/// </summary>
			public string Token
			{
				get { return token; }
			}
			/// <summary>
			/// The replacement value.
			/// </summary>
			public string Value
			{
				get { return value; }
				set { this.value = value; }
			}
			#endregion
		}		// End Replacement Class
		#endregion

		#region Members
		/// <summary>
		/// One static list shared by all callers with no locking; concurrent access from several
		/// threads is not coordinated.
		/// </summary>
		static List<Replacement> replacements = new List<Replacement>();

		/// <summary>
		/// Gets the generic collection of replacements.
		/// </summary>
		public static List<Replacement> Replacements
		{
			get { return replacements; }
		}

		public static void Dispose ()
		{
			replacements.Clear ();
		}
		/// <summary>
		/// Find the replacement object corresponding to the token, or null if none exist.
		/// </summary>
		static Replacement Find (string token)
		{
			foreach (Replacement r in replacements)
				if (r.Token == token)
					return r;
			return null;
		}	// End Find

		/// <summary>
		/// Returns a replacement string or the token if not defined.
		/// </summary>
		/// <param name="token">The token to be replaced</param>
		/// <returns>string</returns>
		public static string GetReplacement (string token)
		{
			Replacement r = Find (token);
			if (r == null)
			{
				// An unknown token is recorded with an empty value, so later lookups find it and
				// SetReplacement can fill it in.
				r = new Replacement (token, string.Empty);
				replacements.Add (r);
				return String.Empty;
			}
			return r.Value;
		}	// End GetReplacement 

		/// <summary>
		/// Adds a replacement token and value that can be invoked
		/// by the Replace method.
		/// </summary>
		/// <param name="token">Replacement token</param>
		/// <param name="value">Replacement value</param>
		public static void SetReplacement (string token, string value)
		{
			Replacement r = Find (token);
			if (r == null)
			{
				r = new Replacement (token, value);
				replacements.Add (r);
			}
			r.Value = value;
		}	// End SetReplacement 

		/// <summary>
		/// Replaces all instances of a string that has replacement strings defined.
		/// </summary>
		/// <param name="text">String to search and replace</param>
		/// <returns>String</returns>
		public static string Replace (string text)
		{
			// Replacement runs only when the text contains "|"; tokens in the list are applied in
			// insertion order, so one value can feed a later token.
			if (text.Contains ("|"))
				foreach (Replacement p in replacements)
				{
					text = text.Replace (p.Token, p.Value);
				}
			return text;
		}	// End Replace

		/// <summary>
		/// Replaces replacment phrases and then call string.Format if 
		/// args provide.
		/// </summary>
		/// <param name="text">Text to localize.</param>
		/// <param name="args">Optional arg list.</param>
		/// <returns></returns>
		public static string Localize (string text, params object[] args)
		{
			text = Replace (text);
			// Without args the text is not passed through String.Format, so literal braces survive
			// unchanged.
			if (args.Length > 0)
				return String.Format (text, args);
			return text;
		}	// End Localize
		#endregion
	}
}
