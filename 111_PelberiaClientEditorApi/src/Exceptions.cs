/*
 * Two exceptions that carry context. IntegrationException records which external system failed and
 * stores a caller-supplied object under the "Argument" key of Exception.Data. ServerErrorException
 * records the name of the operation that failed.
 */
using System;

namespace Pelberia.Client.Editor.Api
{
    public class IntegrationException : Exception
    {
        public enum SystemType
        {
            TeamSite,
            BaseballClient
        }

        public SystemType System { get; private set; }

        public IntegrationException(SystemType system, string message, object data = null)
            : base(message)
        {
            System = system;
            Data.Add("Argument", data);
        }
    }

    public class ServerErrorException : Exception
    {
        public string Operation { get; }

        public ServerErrorException(string message, string operation) : base(message)
        {
            Operation = operation;
        }
    }
}
