/*
 * Matches command-line arguments against a set of named descriptors and runs each matched
 * descriptor's validation and callback. Parse scans the array, strips the optional Prefix,
 * compares names case-insensitively, stores the following argument as the value, then calls
 * Validate and ProcessCommandLineParameter in that order. Exceptions from either call are logged
 * and collected into Errors, and the scan carries on. The directory and URL descriptors supply
 * Validate checks that throw CommandLineParameterValueValidationException, which carries the
 * failing descriptor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GalsaRio.Log;

namespace GalsaRio.Common.Helpers
{
    /// <summary>
    /// Holds one parameter's name, its raw string value and the parse results; HasValue tells Parse
    /// that the next argument belongs to this parameter and must be skipped.
    /// </summary>
    public class CommandLineParameterDescriptor
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsFound { get; set; }
        public bool HasValue { get; set; }
        public virtual void Validate() { }
        public Action<CommandLineParameterDescriptor> ProcessCommandLineParameter { get; set; }
    }

    /// <summary>
    /// Typed variant whose Value hides the base string Value; Parse writes only the base string
    /// Value, never this typed one.
    /// </summary>
    public class CommandLineParameterDescriptor<T> : CommandLineParameterDescriptor where T : class
    {
        public new T Value { get; set; }

        public new Action<CommandLineParameterDescriptor<T>> ProcessCommandLineParameter
        {
            get
            {
                if (base.ProcessCommandLineParameter == null)
                {
                    return null;
                }
                // Wraps the stored base delegate and passes the typed descriptor straight through
                // as the base type.
                return T1 => { base.ProcessCommandLineParameter(T1); };
            }

            set
            {
                if (value != null)
                {
                    // Stores the typed callback in the base property, which is the one Parse
                    // invokes; the cast holds because Parse passes the descriptor itself.
                    base.ProcessCommandLineParameter = T1 => { value((CommandLineParameterDescriptor<T>)T1); };
                }
                else
                {
                    base.ProcessCommandLineParameter = null;
                }
            }
        }
    }

    public class CommandLineParametersHelper
    {
        public string Prefix { get; set; } = "-";
        public ReadOnlyCollection<Exception> Errors { get; protected set; }

        protected Dictionary<string, CommandLineParameterDescriptor> _parameters =
            new Dictionary<string, CommandLineParameterDescriptor>();

        public CommandLineParametersHelper(IEnumerable<CommandLineParameterDescriptor> descriptors)
        {
            ApplyDescriptors(descriptors);
        }

        protected void ApplyDescriptors(IEnumerable<CommandLineParameterDescriptor> descriptors)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name, so names must be unique
            // (exact case) and non-null.
            descriptors.ToList().ForEach(d => { _parameters.Add(d.Name, d); });
        }

        public virtual void Parse(string[] args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            List<Exception> errors = new List<Exception>();

            bool prefixExist = !string.IsNullOrEmpty(Prefix);
            // The keys are lowercased in dictionary order, so an index found here selects the same
            // entry from _parameters.Values below; names differing only in case resolve to the
            // first.
            List<string> names = _parameters.Keys.ToList().ConvertAll(p => p.ToLower());
            for (int i = 0; i < args.Length; i++)
            {
                if (!string.IsNullOrEmpty(args[i]))
                {
                    string paramArg = args[i];
                    // The next argument becomes the candidate value even if it looks like another
                    // parameter; after the last argument it is empty.
                    string valueArg = i < args.Length - 1 ? args[i + 1] : "";
                    if (prefixExist)
                    {
                        if (!paramArg.StartsWith(Prefix))
                        {
                            continue;
                        }
                        // With a non-empty Prefix, arguments lacking it are skipped; with an empty
                        // Prefix every argument is tried as a name.
                        paramArg = paramArg.Substring(Prefix.Length);
                    }

                    int index = names.IndexOf(paramArg.ToLower());
                    if (index != -1)
                    {
                        CommandLineParameterDescriptor descriptor = _parameters.Values.ElementAt(index);
                        Logger.Debug("'" + Prefix + descriptor.Name + "' parameter detected." + (descriptor.HasValue ? " Value - " + valueArg : ""));
                        // Value is overwritten even when HasValue is false, so such a descriptor
                        // receives whatever argument follows it.
                        descriptor.Value = valueArg;
                        try
                        {
                            // A failed Validate skips the callback, but the descriptor is still
                            // marked found.
                            descriptor.Validate();
                            descriptor.ProcessCommandLineParameter?.Invoke(descriptor);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            errors.Add(ex);
                        }

                        descriptor.IsFound = true;

                        // Example: args "-out", "logs", "-v", where out has HasValue set. At i=0
                        // out gets "logs" and i steps past it, so the next pass reads "-v", which
                        // gets an empty value.
                        if (descriptor.HasValue) { ++i; }
                    }
                }
            }

            // Errors is left untouched when nothing failed, so it stays null after a clean first
            // Parse and keeps an earlier list after a clean later one.
            if(errors.Count > 0)
            {
                this.Errors = new ReadOnlyCollection<Exception>(errors);
            }
        }
    }

    public class CommandLineParameterValueValidationException : Exception
    {
        public CommandLineParameterDescriptor Descriptor { get; private set; }

        public CommandLineParameterValueValidationException(CommandLineParameterDescriptor descriptor, string message) : base(message)
        {
            this.Descriptor = descriptor;
        }

        public CommandLineParameterValueValidationException(CommandLineParameterDescriptor descriptor, string message, Exception innerException) : base(message, innerException)
        {
            this.Descriptor = descriptor;
        }
    }

    public class DirectoryCommandLineParameterDescriptor : CommandLineParameterDescriptor
    {
        public bool IsCreateWhenNotExist { get; set; }
        public override void Validate()
        {
            // Creates a missing directory only when IsCreateWhenNotExist is set; an existing path,
            // or a missing one without the flag, passes without error.
            if (!Directory.Exists(Value) && IsCreateWhenNotExist)
            {
                try
                {
                    Directory.CreateDirectory(Value);
                }
                catch(Exception e)
                {
                    throw new CommandLineParameterValueValidationException(this, $"Parameter {Name} value is not valid directory, error creating directory - {e.Message} !",  e);
                }
            }
        }
    }

    public class UrlCommandLineParameterDescriptor : CommandLineParameterDescriptor
    {
        public override void Validate()
        {
            // Value must match at least one of the two URL patterns in Constants, or the
            // descriptor is rejected.
            if(!Regex.IsMatch(Value, Constants.CMD_LINE_URL_REGEX_ESLINK) &&
                !Regex.IsMatch(Value, Constants.CMD_LINE_URL_REGEX_WEB))
            {
                throw new CommandLineParameterValueValidationException(this, $"Parameter {Name} value is not valid url !");
            }
        }
    }
}
