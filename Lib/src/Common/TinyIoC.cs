using System;
using System.Collections.Generic;

namespace Lib.Common
{   
    #region Exceptions

    /// <summary>
    /// Base exception type for those thrown by TinyIoC
    /// </summary>
    public class TinyIoCResolutionException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Type that could not be resolved</param>
        public TinyIoCResolutionException(Type type)
            : base(string.Format("Unable to resolve type: {0}", type.FullName))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Type that could not be resolved</param>
        /// <param name="innerException">Inner exception</param>
        public TinyIoCResolutionException(Type type, Exception innerException)
            : base(string.Format("Unable to resolve type: {0}", type.FullName), innerException)
        {
        }
    }

    /// <summary>
    /// Used to indicate that the type being registered is not valid for this registration, e.g. registering a non-abstract/interface type with RegisterInterface
    /// </summary>
    public class TinyIoCRegistrationTypeException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Type being registered</param>
        /// <param name="factory">Factory type being used</param>
        public TinyIoCRegistrationTypeException(Type type, string factory)
            : base(string.Format("Cannot register type {0} - abstract classes or interfaces are not valid implementation types for {1}.", type.FullName, factory))
        {
        }
    }
    #endregion
}

namespace Lib.Common
{    
    #region NamedParameterOverloads

    /// <summary>
    /// Simple class to allow a dictionary of named parameters to be constructed
    /// </summary>
    public sealed class NamedParameterOverloads : Dictionary<string, object>
    {
        /// <summary>
        /// Gets default (empty) instance of named parameter overloads - so you don't need to newalloc
        /// </summary>
        public static NamedParameterOverloads Default { get { return _Default; } }

        /// <summary>
        /// One shared instance. The class is a mutable dictionary, so anything added to Default is
        /// seen by every caller.
        /// </summary>
        private static readonly NamedParameterOverloads _Default = new NamedParameterOverloads();
    }
    #endregion
}
