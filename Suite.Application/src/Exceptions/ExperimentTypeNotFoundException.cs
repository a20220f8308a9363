/*
 * Exception thrown when an experiment has no experiment type; its three constructors pass an
 * optional message and inner exception to the base Exception.
 */
using Suite.ServiceAgent;
using System;

namespace Suite.Application.Exceptions
{
    public class ExperimentTypeNotFoundException : Exception
    {
        public ExperimentTypeNotFoundException()
        {
        }

        public ExperimentTypeNotFoundException(string message)
            : base(message)
        {
        }

        public ExperimentTypeNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
