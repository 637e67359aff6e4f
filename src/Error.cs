/*
 * Holds an error message, an optional title and the exceptions behind it, and lets several errors
 * be merged into one. The constructors format the text and start the exception list, AppendError
 * and Append pool text and exceptions, and ToString and the implicit string conversion render the
 * text followed by the exception dumps.
 */
using System;
using System.Collections.Generic;

namespace Dravidor.Cooperative.Business
{
	[Serializable]
	public class Error
	{
		public Error(string text, params object[] formatParams)
			: this(String.Empty, null, text, formatParams)
		{ }

		public Error(Exception ex, string text, params object[] formatParams)
			: this(String.Empty, null, text, formatParams)
		{
			if (ex != null)
				Exceptions.Add(ex);
		}

		public Error(string title, Exception ex, string text, params object[] formatParams)
		{
			Title = title;
			// String.Format runs only when arguments are given, so a message with literal braces
			// and no arguments is kept as is.
			Text = formatParams.Length == 0 ? text : String.Format(text, formatParams);

			Exceptions = new List<Exception>();

			if (ex != null)
				Exceptions.Add(ex);
		}

		public string Title { get; set; }
		public string Text { get; set; }

		public List<Exception> Exceptions { get; private set; }

		public string ExceptionString
		{
			get
			{
				string retval = String.Empty;

				foreach (Exception exception in Exceptions)
					retval += exception.ToString() + Environment.NewLine;


				// Trim drops the newline left after the last exception.
				return retval.Trim();
			}
		}

		public override string ToString()
		{
			return Text + Environment.NewLine + ExceptionString;
		}

		public static implicit operator string(Error error)
		{
			if (error == null) return null;
			return error.ToString();
		}

		public void AppendError(Error error)
		{
			if (error == null)
				return;

			Text = Text + Environment.NewLine + error.Text;
			Exceptions.AddRange(error.Exceptions);
		}

		/// <summary>
		/// When error is null it simply takes newError, even if that is null too.
		/// </summary>
		public static Error Append(ref Error error, Error newError)
		{
			if (error == null)
			{
				error = newError;
				return error;
			}

			if (newError != null)
				error.AppendError(newError);

			return error;
		}
	}
}
