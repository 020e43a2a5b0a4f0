/*
 * Signals a failure while the application starts, carrying a Caption beside the message and an
 * IsSilent flag.
 */
using System;

// ReSharper disable once CheckNamespace
namespace DorviVio.Windows.Explorer.Exceptions.App
{
	public class ApplicationStartException : Exception
	{
		public string Caption { get; set; }

		public bool IsSilent { get; set; }

		/// <summary>
		/// Only this parameterless constructor sets IsSilent to true; every constructor without an
		/// isSilent argument leaves it false.
		/// </summary>
		public ApplicationStartException()
		{
			IsSilent = true;
		}
		
		public ApplicationStartException(string message) : base(message)
		{
		}

		public ApplicationStartException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Caption stays null unless one of the caption overloads or the setter assigns it.
		/// </summary>
		public ApplicationStartException(string message, string caption) : base(message)
		{
			Caption = caption;
		}

		public ApplicationStartException(string message, string caption, Exception innerException) : base(message, innerException)
		{
			Caption = caption;
		}

		public ApplicationStartException(string message, string caption, bool isSilent) : base(message)
		{
			Caption = caption;
			IsSilent = isSilent;
		}

		public ApplicationStartException(string message, string caption, bool isSilent, Exception innerException) : base(message, innerException)
		{
			Caption = caption;
			IsSilent = isSilent;
		}
	}
}
