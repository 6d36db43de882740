using System;

namespace Prinera.Security
{
    ///<summary>
    ///Data File Corrupt exceptions.
    ///</summary>
	public class DataFileCorruptException : ApplicationException
	{
		/// <summary>Constructor.</summary>
		public DataFileCorruptException()
		{
		}
		/// <summary>Constructor.</summary>
		/// <param name="msg">[] required <c>string</c> Message.</param>
		public DataFileCorruptException( string msg ) : base( msg )
		{
		}
		/// <summary>Constructor.</summary>
		/// <param name="msg">[] required <c>string</c> Message.</param>
		/// <param name="innerException">[] required <c>Exception</c> Inner exception.</param>
		public DataFileCorruptException( string msg, Exception innerException ) : base( msg, innerException )
		{
		}		
	}
}
