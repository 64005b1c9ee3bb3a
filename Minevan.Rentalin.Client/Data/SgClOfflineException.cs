/*
 * Exception type with only a parameterless constructor, deriving from ApplicationException.
 */
using System;

namespace Minevan.Rentalin.Client.Data {
	public class SgClOfflineException: ApplicationException {

		public SgClOfflineException() { }

	}
}
