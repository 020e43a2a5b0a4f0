/*
 * Contract for reading and writing a password string, with a parameterless change event.
 */
using System;

namespace GalsaRio.Common.Wpf.Interfaces
{
	public interface IPasswordSupplier
	{
		event Action PasswordChanged;
		string GetPassword();
		void SetPassword(string value);
	}
}
