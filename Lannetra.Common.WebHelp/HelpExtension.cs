/*
 * Immutable description of a help extension taken from a Map.h line: its operation, its category
 * and its parameter list. A null operation is logged and then throws ArgumentNullException. A null
 * category throws directly, and null parameters become an empty list.
 */
using System;
using System.Collections.Generic;
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    internal class HelpExtension
    {

        public HelpExtension(string operation, string category, List<string> parameters)
        {
            Operation = operation ?? HandleMissingParm(nameof(operation));
            Category = category ?? throw new ArgumentNullException(nameof(category));
            Parameters = parameters ?? new List<string>();
        }

        public string Operation { get; }
        public string Category { get; }
        public List<string> Parameters { get; }

        private static string HandleMissingParm(string parmName)
        {
            var hmgLogger = LogManager.GetCurrentClassLogger();
            string message = $"{nameof(HelpExtension)}: Missing parameter '{parmName}'";
            hmgLogger.Error(message);
            throw new ArgumentNullException(message);
        }
    }
}
