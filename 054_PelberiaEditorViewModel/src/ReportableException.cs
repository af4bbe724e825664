/*
 * An exception that passes its message and optional inner exception unchanged to SystemException.
 */
using System;



namespace Pelberia.Editor.ViewModel

{

    public class ReportableException : SystemException

    {

        public ReportableException(string message, Exception innerException = null)

            : base(message, innerException)

        {

        }

    }

}
