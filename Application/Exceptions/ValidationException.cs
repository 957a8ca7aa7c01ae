/*
 * Exception for failed validation, holding a fixed message and a list of plain error strings taken
 * from FluentValidation failures.
 */
using System;
using System.Collections.Generic;
using FluentValidation.Results;

namespace Application.Exceptions
{
    public class ValidationException : Exception
    {
        public ValidationException()
            : base("One or more validation failures have occurred.")
        {
            Errors = new List<string>();
        }



        public List<string> Errors { get; }

        /// <summary>
        /// Chains to the parameterless constructor first so that Errors exists before each
        /// failure's ErrorMessage is appended.
        /// </summary>
        public ValidationException(IEnumerable<ValidationFailure> failures)
            : this()
        {
            foreach (var failure in failures)
            {
                Errors.Add(failure.ErrorMessage);
            }
        }
    }
}
